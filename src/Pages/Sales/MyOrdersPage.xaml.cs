using Dorriro.MobApp.SYROLIX.Pages.Sales;
using Dorriro.MobApp.SYROLIX.ViewModels.Sales;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Pages.Sales
{
    /// <summary>        
    /// Lists the orders of the user        
    /// Allow user to view details on an order selection        
    /// </summary>
    public partial class MyOrdersPage : MyOrdersPageXaml
    {
        public MyOrdersPage()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Executes when the user is on screen
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Check that the view is loaded, so it doesn't reload continually
            if (ViewModel.IsInitialized)
            {
                return;
            }

            // Only the first appearance loads the list. Returning from an order's details keeps
            // the list already shown.
            ViewModel.LoadEntitiesCommand.Execute(null);

            ViewModel.IsInitialized = true;
        }

        /// <summary>
        /// Event fired when the row is clicked (Each row contains a cell)
        /// </summary>
        /// <param name="sender">List Object</param>
        /// <param name="e">parameter containing selected object from the list</param>
        private async void OnEntityTapped(object sender, ItemTappedEventArgs e)
        {
            // Rows that are not JsonModel items are ignored.
            if (!(e.Item is JsonModel))
                return;

            // Passes the OrderID to this class to handle display details about this order
            string orderID = (e.Item as JsonModel).Value<string>("OrderID");
            // A missing or empty OrderID opens nothing.
            if (!string.IsNullOrEmpty(orderID))
                await Navigation.PushAsync(new SalesOrderPage(orderID));
        }

        /// <summary>
        /// Clears the selection of the ListView
        /// </summary>
        private void OnEntitySelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection removes the highlight and lets the same row be selected
            // again. The event that this assignment raises finds nothing left to clear.
            EntityListView.SelectedItem = null;
        }

        /// <summary>
        /// Call to Set the page
        /// </summary>
        private void Init()
        {
            // Each page creates its own view model, so IsInitialized applies to one page instance
            // only.
            BindingContext = new MyOrdersViewModel(this);

            Title = "My Orders";
        }
    }
}
