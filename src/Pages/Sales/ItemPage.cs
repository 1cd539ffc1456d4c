/*
 * Shows one sale item in a modal page whose ItemViewModel is built in the constructor and loads
 * the item's details the first time the page appears. The submit button leaves adding to the cart
 * to the view model, and the close button pops the modal without adding anything.
 */
using System;
using System.Net.Http;
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;
using Dorriro.MobApp.SYROLIX.ViewModels.Sales;
using Xamarin.Forms;
using Dorriro.MobApp.SYROLIX.Views;
using Xamarin.Forms.Xaml;

namespace Dorriro.MobApp.SYROLIX.Pages.Sales
{
    public partial class ItemPage : ItemPageXaml
    {
        public ItemPage(long itemID, string partName, string partNo,  long orderId = 0, long orderQty = 1)
        {
            InitializeComponent();
            Init(itemID,partName,partNo, orderId, orderQty);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flag keeps a reappearing page from loading the item again. The load command is
            // not awaited, so the flag is set before the load finishes.
            if (ViewModel.IsInitialized)
                return;
            ViewModel.LoadEntityCommand.Execute(null);
            ViewModel.IsInitialized = true;
        }

        private void Init(long itemID, string partName, string partNo, long orderId, long orderQty)
        {
            BindingContext = new ItemViewModel(itemID, partName, partNo, orderId, orderQty, this);
            // The title comes once from the constructor argument and does not follow PartName when
            // loading replaces it.
            Title = partName;
            SubmitButton.Clicked += async (sender, e) => { await ViewModel.ExecuteAddToCartCommand(); };
            CloseButton.Clicked += async (sender, e) => await Navigation.PopModalAsync();
        }
    }
    public abstract class ItemPageXaml : ModelBoundContentPage<ItemViewModel>
    {

    }
}
