using System.Windows.Controls;

namespace SilverlightGridServerPagingSortingAndFiltering
{
    public partial class Page
    {
        internal Grid LayoutRoot;
        internal ComboBox ComboBox2;
        internal ComboBox ComboBox1;
        internal TextBox TextBox1;
        internal Button Button1;
        internal Telerik.Windows.Controls.RadGridView RadGridView1;
        internal ScrollBar ScrollBar1;

        public void InitializeComponent()
        {
            System.Windows.Application.LoadComponent(this, new System.Uri("/SilverlightGridServerPagingSortingAndFiltering;component/Page.xaml", System.UriKind.Relative));
        }
    }
}
