/*
 * Lists the lines of one sales order. The optional document name goes to a new SalesOrderViewModel
 * and also becomes the page title. The first appearance runs the view model's list load once.
 */
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Sales;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorriro.MobApp.SYROLIX.Pages.Sales
{
    public partial class SalesOrderPage : SalesOrderPageXaml
    {
        public SalesOrderPage(string docName = "")
        {
            InitializeComponent();
            Init(docName);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ViewModel.IsInitialized)
                return;
            ViewModel.LoadEntitiesCommand.Execute(null);
            ViewModel.IsInitialized = true;
        }
        private void OnEntitySelected(object sender, SelectedItemChangedEventArgs e)
        {
            EntityListView.SelectedItem = null; // de-select the row
        }
        private void Init(string docName)
        {
            BindingContext = new SalesOrderViewModel(this, docName);
            // This sets the page's own Title rather than ViewModel.Title, so the default empty
            // docName leaves the title blank.
            Title = docName;
        }
    }
    public abstract class SalesOrderPageXaml : ModelBoundContentPage<SalesOrderViewModel> { }
}
