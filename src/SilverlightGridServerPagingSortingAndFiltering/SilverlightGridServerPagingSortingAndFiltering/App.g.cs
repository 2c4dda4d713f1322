namespace SilverlightGridServerPagingSortingAndFiltering
{
    public partial class App
    {
        public void InitializeComponent()
        {
            System.Windows.Application.LoadComponent(this, new System.Uri("/SilverlightGridServerPagingSortingAndFiltering;component/App.xaml", System.UriKind.Relative));
        }
    }
}
