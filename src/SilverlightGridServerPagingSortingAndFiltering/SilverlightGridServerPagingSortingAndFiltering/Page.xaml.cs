/*
 * Pages, sorts and filters a customer grid on the server. Each change rebuilds a data service
 * query and sends two requests: one page of at most pageSize rows, and the total count of matching
 * rows. The click, sort and scroll handlers update the sort state, the two filter strings and the
 * skip offset held in fields, then call BeginExecute. The filter is kept in two forms: a dynamic
 * LINQ predicate for the page query and an "it."-prefixed form passed to the Count operation. The
 * count sets the scrollbar range, and the scrollbar value becomes the number of rows to skip after
 * a one-second delay.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System.Data.Services.Client;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Windows.Browser;
using Telerik.Windows.Controls;

namespace SilverlightGridServerPagingSortingAndFiltering
{
    public enum FilterFunction
    {
        Contains,
        EqualTo,
        GreaterThan,
        LessThan
    };

    public partial class Page : UserControl
    {
        /// <summary>
        /// Column and direction of the current server sort; an empty name or None adds no OrderBy.
        /// </summary>
        private string sortColumnName = "";
        private SortingState sortColumnState = SortingState.None;
        /// <summary>
        /// Dynamic LINQ predicate for the page query; null or empty adds no Where.
        /// </summary>
        private string where;
        /// <summary>
        /// Same filter in the form sent to the Count operation; it starts as "" rather than null
        /// because BeginExecute calls Replace on it.
        /// </summary>
        private string whereObjectQuery = "";
        private int recordsToSkip;
        /// <summary>
        /// Offset last fetched through the scrollbar path; the delayed scroll callback fetches only
        /// when recordsToSkip differs from it.
        /// </summary>
        private int oldRecordsToSkip = 0;
        private int pageSize = 10;

        public Page()
        {
            InitializeComponent();

            // Enum types also expose the non-literal instance field value__, so filtering on
            // IsLiteral leaves just the four member names.
            ComboBox1.ItemsSource = typeof(FilterFunction).GetFields().
                                    Where(fi => fi.IsLiteral).
                                    Select(fi => fi.Name);

            ComboBox2.ItemsSource = typeof(ServiceReference1.Customers).GetProperties().
                                    Select(pi => pi.Name);

            // Contains has value 0, so the first entry is selected; index 1 picks whichever
            // property reflection lists second.
            ComboBox1.SelectedIndex = (int)FilterFunction.Contains;
            ComboBox2.SelectedIndex = 1;
            BeginExecute();
        }

        private void BeginExecute()
        {
            // Each call makes a fresh context whose service root is WebDataService1.svc resolved
            // against the hosting page's address.
            DataServiceContext dataServiceContext
                = new DataServiceContext(new Uri(HtmlPage.Document.DocumentUri, "WebDataService1.svc"));
            IQueryable<ServiceReference1.Customers> customersQuery = dataServiceContext.CreateQuery<ServiceReference1.Customers>("Customers");

            if (!string.IsNullOrEmpty(sortColumnName))
            {
                if (sortColumnState != SortingState.None)
                {
                    // Builds a dynamic ordering string; for example, column City in the Descending
                    // state gives "City desc".
                    customersQuery = customersQuery.OrderBy(string.Format("{0} {1}", sortColumnName, (sortColumnState == SortingState.Ascending ? "asc" : "desc")));
                }
            }
            if (!string.IsNullOrEmpty(where))
            {
                customersQuery = customersQuery.Where(where);
            }

            // Paging comes last so it applies to the sorted, filtered rows; with recordsToSkip 20
            // and pageSize 10 the request asks for rows 21 to 30.
            customersQuery = customersQuery.Skip(recordsToSkip).Take(pageSize);

            ((DataServiceQuery<ServiceReference1.Customers>)customersQuery).BeginExecute(new AsyncCallback(EndExecute), customersQuery);

            // The count request runs alongside the page request, and neither waits for the other.
            // Single quotes in the filter are doubled before it goes inside the quoted where
            // parameter, then the whole value is URL-escaped; an empty filter gives
            // Count?where=''.
            dataServiceContext.BeginExecute<int>(new Uri(string.Format("Count?where='{0}'", Uri.EscapeDataString(whereObjectQuery.Replace("'", "''"))), UriKind.Relative), new AsyncCallback(EndCountExecute), dataServiceContext);
        }

        private void EndExecute(IAsyncResult asyncResult)
        {
            DataServiceQuery<ServiceReference1.Customers> customersQuery
                = asyncResult.AsyncState as DataServiceQuery<ServiceReference1.Customers>;

            // The query object comes back through AsyncState, and its results replace the grid
            // contents as a list.
            RadGridView1.ItemsSource = customersQuery.EndExecute(asyncResult).ToList();

            Dispatcher.BeginInvoke(() =>
            {
                // Removing before adding keeps a single subscription; the sort handler unhooks
                // itself, and this is where it is attached again once the new page has arrived.
                RadGridView1.ItemsControl.SortingRequested -= new EventHandler<SortingRequestedEventArgs>(ItemsControl_SortingRequested);
                RadGridView1.ItemsControl.SortingRequested += new EventHandler<SortingRequestedEventArgs>(ItemsControl_SortingRequested);
                if (!string.IsNullOrEmpty(sortColumnName))
                {
                    // Restores the sort indicator on the sorted column after the new items are
                    // bound.
                    RadGridView1.Columns[sortColumnName].SortingState = sortColumnState;
                }
            });
        }

        private void EndCountExecute(IAsyncResult asyncResult)
        {
            DataServiceContext dataServiceContext
                = asyncResult.AsyncState as DataServiceContext;

            // The Count result is read as a sequence of integers, and its first value is taken.
            int recordCount = dataServiceContext.EndExecute<int>(asyncResult).First();

            // Maximum is the largest skip offset: 95 matching rows give 94, so the last scroll
            // position shows only the final row.
            ScrollBar1.Maximum = recordCount - 1;
        }

        private void ItemsControl_SortingRequested(object sender, SortingRequestedEventArgs e)
        {
            // Detached here and re-attached in EndExecute after the reload finishes, so sort
            // requests made while the reload is pending don't reach this handler.
            RadGridView1.ItemsControl.SortingRequested -= new EventHandler<SortingRequestedEventArgs>(ItemsControl_SortingRequested);

            // Each request moves the column's order one step through None, Ascending and
            // Descending, then back to None.
            if (e.SortOrder == SortingState.None)
            {
                e.SortOrder = SortingState.Ascending;
            }
            else if (e.SortOrder == SortingState.Ascending)
            {
                e.SortOrder = SortingState.Descending;
            }
            else
            {
                e.SortOrder = SortingState.None;
            }

            sortColumnName = e.SortPropertyName;
            sortColumnState = e.SortOrder;

            if (!string.IsNullOrEmpty(sortColumnName))
            {
                RadGridView1.Columns[sortColumnName].SortingState = sortColumnState;
            }
            // The request is marked as handled; the row order comes from the OrderBy that
            // BeginExecute adds.
            e.Handled = true;

            BeginExecute();
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            // Parsing ignores case, and the combo box entries are the enum names, so the selected
            // text maps back to its member.
            FilterFunction filterFunction = (FilterFunction)Enum.Parse(typeof(FilterFunction), ComboBox1.SelectedItem.ToString(), true);
            string tmpWhere = TextBox1.Text;
            string tmpWhereColumn = ComboBox2.SelectedItem.ToString();
            if (!string.IsNullOrEmpty(tmpWhere))
            {
                // Double quotes in the text are doubled before it is placed inside quoted
                // literals. For example, CompanyName with Contains and the text Ann gives
                // CompanyName.Contains("Ann") and it.CompanyName LIKE "%Ann%".
                tmpWhere = tmpWhere.Replace("\"", "\"\"");
                if (filterFunction == FilterFunction.Contains)
                {
                    where = string.Format("{0}.Contains(\"{1}\")", tmpWhereColumn, tmpWhere);
                    whereObjectQuery = string.Format("it.{0} LIKE \"%{1}%\"", tmpWhereColumn, tmpWhere);
                }
                else if (filterFunction == FilterFunction.EqualTo)
                {
                    where = string.Format("{0} == \"{1}\"", tmpWhereColumn, tmpWhere);
                    whereObjectQuery = string.Format("it.{0} = \"{1}\"", tmpWhereColumn, tmpWhere);
                }
                else if (filterFunction == FilterFunction.GreaterThan)
                {
                    where = string.Format("{0} > \"{1}\"", tmpWhereColumn, tmpWhere);
                    whereObjectQuery = string.Format("it.{0} > \"{1}\"", tmpWhereColumn, tmpWhere);
                }
                else if (filterFunction == FilterFunction.LessThan)
                {
                    where = string.Format("{0} < \"{1}\"", tmpWhereColumn, tmpWhere);
                    whereObjectQuery = string.Format("it.{0} < \"{1}\"", tmpWhereColumn, tmpWhere);
                }

            }
            else
            {
                where = whereObjectQuery = "";
            }
            // The offsets are zeroed before the scrollbar is reset, so if the reset raises
            // ValueChanged, the delayed callback sees 0 equal to 0 and starts no second query.
            recordsToSkip = oldRecordsToSkip = 0;
            ScrollBar1.Value = 0;
            BeginExecute();
        }

        private void ScrollBar1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The scrollbar value is a double; rounding turns 12.6, for example, into a skip of 13
            // rows.
            recordsToSkip = (int)Math.Round(e.NewValue);
            // Every change starts its own one-second timer. The first timer to fire after a change
            // reads the latest offset and fetches; later timers find it equal to oldRecordsToSkip
            // and do nothing, so changes made before a timer fires collapse into one query.
            setTimeOut((object s, EventArgs args) =>
            {
                if (recordsToSkip != oldRecordsToSkip)
                {
                    oldRecordsToSkip = recordsToSkip;
                    BeginExecute();
                }
            },1000);
        }

        public void setTimeOut(EventHandler handler, int milliseconds)
        {
            System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, milliseconds);
            // The Stop handler is added first, so the timer ticks once and the caller's handler
            // still runs on that tick.
            dispatcherTimer.Tick += (object sender, EventArgs e) => { dispatcherTimer.Stop(); };
            dispatcherTimer.Tick += handler;
            dispatcherTimer.Start();
        }

    }
}
