namespace SilverlightGridServerPagingSortingAndFiltering
{
    public partial class App : System.Windows.Application
    {
        public void InitializeComponent()
        {
            System.Windows.Application.LoadComponent(this, new System.Uri("/SilverlightGridServerPagingSortingAndFiltering;component/App.xaml", System.UriKind.Relative));
        }
    }
}
