using System;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Xamarin.Forms;

using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.Services;
using Dorriro.MobApp.SYROLIX.Statics;
using Dorriro.MobApp.SYROLIX.ViewModels.Sales;

namespace Dorriro.MobApp.SYROLIX.Pages.Sales
{
    public partial class MyCartPage : MyCartPageXaml
    {
        public MyCartPage()
        {
            InitializeComponent();

            Init();
        }

        //Add Items into Cart List from ItemPage
        public async Task AddOrderLine(SaleOrderModel newOrder, long orderId = 0)
        {
            // Batching holds the list view's layout work until the view model has finished adding
            // the line, so the list is redrawn once rather than once per change.
            EntityListView.BatchBegin();
            await ViewModel.AddOrderLine(newOrder, orderId);
            EntityListView.BatchCommit();
        }

        /// <summary>
        /// Summary, validity and the delete bar are recomputed on every appearance, since the cart
        /// may have been edited from another page while this one was hidden.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            UpdateDelteVisibility();
            ViewModel.UpdateSummary();
            ViewModel.UpdateIsValid();

            if (ViewModel.IsInitialized) return;
            ViewModel.IsInitialized = true;
        }

        //Clears the selection of the cart listing
        private void OnEntitySelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem removes the highlight so the same line can be tapped again;
            // taps are handled in EntityItemTapped.
            EntityListView.SelectedItem = null;
        }

        //Event to be executed when items tapped on cart listing.it will navigate to Itempage for editing the item
        private async void EntityItemTapped(object sender, ItemTappedEventArgs e)
        {

            //keep in mind: this will give you the selected item, not the List<MyCartDataModel>

            var itemId = (e.Item as SaleOrderModel).ItemId;
            var partName = (e.Item as SaleOrderModel).PartName;
            var partNo = (e.Item as SaleOrderModel).PartNo;
            var id = (e.Item as SaleOrderModel).ID;
            var qty = (e.Item as SaleOrderModel).Qty;

            // Only lines with a database ID are opened for editing; a line that was never inserted
            // keeps the default ID of 0.
            if (id > 0)
                await Navigation.PushModalAsync(new ItemPage(itemId, partName,partNo, id, qty));
        }

        //Method used for removing choosen left swipped items from the cart in this page
        //After successful deletion listview will auto refresh
        public async void OnCartItemDelete(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);

            await ViewModel.RemoveOrderLine(mi.CommandParameter as SaleOrderModel);         
        }

        /// <summary>
        /// Runs when a line's delete mark changes, so the summary and delete bars swap as soon as
        /// the first line is marked or the last one unmarked.
        /// </summary>
        public void OnDeleteToggled(object sender, EventArgs e)
        {
            UpdateDelteVisibility();
        }

        /// <summary>
        /// Init runs once from the constructor, so each handler below is attached exactly once;
        /// calling it again would attach duplicates.
        /// </summary>
        private void Init(SaleOrderModel newOrder = null)
        {
            BindingContext = new MyCartViewModel(this);

            Title = "My Cart";

            SubmitButton.Clicked += async (o, e) => await ViewModel.ExecuteSaveEntityCommand();

            DeleteButton.Clicked += async (o, e) => await ViewModel.DeleteMarkedLines();

            //For setting a local variable of dealer name,which is bindablepicker
            //and used for place order service
            
            DealerNamePicker.SelectedIndexChanged += (o, e) =>
                {
                    // SelectedIndex is -1 when nothing is picked, which clears DealerName;
                    // otherwise the index is read against DealerNameList, the list the picker
                    // shows.
                    if (DealerNamePicker.SelectedIndex > -1)
                    {
                        ViewModel.DealerName = ViewModel.DealerNameList[DealerNamePicker.SelectedIndex];
                    }
                    else
                    {
                        ViewModel.DealerName = string.Empty;
                    }
                };

            //Event intially fire
            UpdateDelteVisibility();
        }

        private void UpdateDelteVisibility()
        {
            // Remove mode is on while at least one line is marked for deletion; with a null or
            // empty list the summary is shown.
            bool RemoveItemMode = ViewModel.OrderLines != null && ViewModel.OrderLines.Count > 0 && ViewModel.OrderLines.FirstOrDefault(l => l.DeleteIem) != null;

            SummaryLayout.IsVisible = !RemoveItemMode;
            DeleteLayout.IsVisible = RemoveItemMode;
        }
    }

    public abstract class MyCartPageXaml : ModelBoundContentPage<MyCartViewModel>
    {
        protected MyCartPageXaml()
        {
        }
    }
}
