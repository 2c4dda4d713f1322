// Stand-in for the Silverlight 2 runtime and plug-in, drawn with Windows Forms.
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using System.Xml.Linq;
using Forms = System.Windows.Forms;

namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
    }

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public T NewValue { get; internal set; }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; internal set; }
        public bool Handled { get; set; }
    }

    public class Deployment
    {
        public static readonly Deployment Current = new Deployment();
        public readonly Dispatcher Dispatcher = new Dispatcher();
    }

    public class UIElement
    {
        internal Forms.Control Control;
        internal int Row, Column, ColumnSpan = 1;

        public Dispatcher Dispatcher = Deployment.Current.Dispatcher;

        internal virtual void Add(UIElement child)
        {
            Control.Controls.Add(child.Control);
        }
    }

    public class Application
    {
        const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Instance;

        public static Application Current;
        public UIElement RootVisual { get; set; }
        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        [STAThread]
        static void Main(string[] args)
        {
            Forms.Application.Run(Start(args[0], args[1]));
        }

        internal static Forms.Form Start(string appPath, string pageAddress)
        {
            Browser.HtmlPage.Document.DocumentUri = new Uri(pageAddress);
            Type type = Assembly.LoadFrom(appPath).GetTypes().First(t => t.IsSubclassOf(typeof(Application)));
            Application app = Current = (Application)Activator.CreateInstance(type);
            app.Startup(app, new StartupEventArgs());
            Forms.Form form = new Forms.Form { Text = type.Namespace, Width = 800, Height = 400 };
            app.RootVisual.Control.Dock = Forms.DockStyle.Fill;
            form.Controls.Add(app.RootVisual.Control);
            form.FormClosed += (sender, e) => app.Exit(app, e);
            Forms.Application.ThreadException += (sender, e) => app.Report(e.Exception);
            return form;
        }

        internal void Report(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
            UnhandledException(this, args);
            if (!args.Handled)
            {
                Forms.Application.Exit();
            }
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string name = resourceLocator.OriginalString.Substring(1).Replace(";component/", ".").Replace('/', '.');
            Load(component, component, XElement.Load(component.GetType().Assembly.GetManifestResourceStream(name)));
        }

        /// <summary>
        /// Only Name, Grid.* attached values, events, properties convertible from strings, row and
        /// column definitions and element types found in this assembly are handled; child elements
        /// whose name has a dot, other than *Definitions, are skipped, unlike Silverlight, which
        /// applies such property elements.
        /// </summary>
        static void Load(object component, object target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                EventInfo eventInfo = target.GetType().GetEvent(name);
                PropertyInfo property = target.GetType().GetProperty(name);
                if (name == "Name")
                {
                    component.GetType().GetField(attribute.Value, Members).SetValue(component, target);
                }
                else if (name.StartsWith("Grid."))
                {
                    typeof(UIElement).GetField(name.Substring(5), Members).SetValue(target, int.Parse(attribute.Value));
                }
                else if (eventInfo != null)
                {
                    eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, attribute.Value));
                }
                else if (property != null)
                {
                    property.SetValue(target, Convert.ChangeType(attribute.Value, property.PropertyType));
                }
            }
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (name.EndsWith("Definitions"))
                {
                    foreach (XElement definition in child.Elements())
                    {
                        ((Controls.Grid)target).Define(definition.Name.LocalName, definition.Attributes().First().Value);
                    }
                }
                else if (!name.Contains("."))
                {
                    UIElement item = (UIElement)Activator.CreateInstance(typeof(UIElement).Assembly.GetTypes().First(t => t.Name == name));
                    Load(component, item, child);
                    ((UIElement)target).Add(item);
                }
            }
        }
    }
}

namespace System.Windows.Controls
{
    public class UserControl : UIElement
    {
        internal override void Add(UIElement child)
        {
            Control = child.Control;
        }
    }

    public class Grid : UIElement
    {
        Forms.TableLayoutPanel panel = new Forms.TableLayoutPanel();

        public Grid()
        {
            Control = panel;
        }

        /// <summary>
        /// Every row or column is either auto-sized or given a weight of 100, whatever pixel or
        /// star size the XAML states, unlike Silverlight, which honours those sizes.
        /// </summary>
        internal void Define(string kind, string size)
        {
            Forms.SizeType type = size == "Auto" ? Forms.SizeType.AutoSize : Forms.SizeType.Percent;
            if (kind == "RowDefinition")
            {
                panel.RowStyles.Add(new Forms.RowStyle(type, 100));
            }
            else
            {
                panel.ColumnStyles.Add(new Forms.ColumnStyle(type, 100));
            }
        }

        internal override void Add(UIElement child)
        {
            child.Control.Dock = Forms.DockStyle.Fill;
            panel.Controls.Add(child.Control, child.Column, child.Row);
            panel.SetColumnSpan(child.Control, child.ColumnSpan);
        }
    }

    public class StackPanel : UIElement
    {
        public StackPanel()
        {
            Control = new Forms.FlowLayoutPanel { AutoSize = true };
        }
    }

    public class ComboBox : UIElement
    {
        Forms.ComboBox box = new Forms.ComboBox { DropDownStyle = Forms.ComboBoxStyle.DropDownList };

        public ComboBox()
        {
            Control = box;
        }

        public IEnumerable ItemsSource
        {
            // Each set appends to the items already present, unlike Silverlight, which replaces
            // the list with the new source.
            set { box.Items.AddRange(value.Cast<object>().ToArray()); }
        }

        public int SelectedIndex
        {
            set { box.SelectedIndex = value; }
        }

        public object SelectedItem
        {
            get { return box.SelectedItem; }
        }
    }

    public class TextBox : UIElement
    {
        public TextBox()
        {
            Control = new Forms.TextBox();
        }

        public string Text
        {
            get { return Control.Text; }
            set { Control.Text = value; }
        }
    }

    public class Button : UIElement
    {
        public Button()
        {
            Control = new Forms.Button();
            Control.Click += (sender, e) => Click(this, new RoutedEventArgs());
        }

        public object Content
        {
            set { Control.Text = value.ToString(); }
        }

        public event EventHandler<RoutedEventArgs> Click;
    }

    public class ScrollBar : UIElement
    {
        Forms.VScrollBar bar = new Forms.VScrollBar { LargeChange = 1 };

        public ScrollBar()
        {
            Control = bar;
            bar.ValueChanged += (sender, e) => ValueChanged(this, new RoutedPropertyChangedEventArgs<double> { NewValue = bar.Value });
        }

        /// <summary>
        /// Maximum and Value are cut to whole numbers by the Windows Forms scroll bar, unlike
        /// Silverlight's ScrollBar, which keeps both as doubles.
        /// </summary>
        public double Maximum
        {
            get { return bar.Maximum; }
            set { Dispatcher.Invoke(() => bar.Maximum = Math.Max((int)value, bar.Minimum)); }
        }

        public double Value
        {
            set { bar.Value = (int)value; }
        }

        public event EventHandler<RoutedPropertyChangedEventArgs<double>> ValueChanged;
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher : Forms.Control
    {
        internal Dispatcher()
        {
            CreateControl();
        }

        public void BeginInvoke(Action action)
        {
            base.BeginInvoke(new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Application.Current.Report(e);
                }
            }));
        }

        internal void Invoke(Action action)
        {
            base.Invoke(action);
        }
    }

    public class DispatcherTimer : Forms.Timer
    {
        public new TimeSpan Interval
        {
            set { base.Interval = (int)value.TotalMilliseconds; }
        }
    }
}

namespace System.Windows.Browser
{
    public class HtmlPage
    {
        public static readonly HtmlPage Window = new HtmlPage(), Document = Window;

        public Uri DocumentUri { get; internal set; }

        /// <summary>
        /// The script is only written to standard error and null is returned, unlike Silverlight,
        /// which runs it in the host page and returns its result.
        /// </summary>
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }
}
