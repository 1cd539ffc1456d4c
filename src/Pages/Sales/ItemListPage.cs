/*
 * Shows a searchable, filterable list of sale items bound to an ItemsViewModel, lets the user add
 * items to a cart, and navigates to item details, the cart or menu pages. The constructor creates
 * the view model and wires the search and filter controls, and OnAppearing rebuilds the toolbar
 * every time but loads entities only once. The category and subcategory pickers write the chosen
 * names into the view model. Focusing the search bar or a quantity field hides the filter
 * containers, and they reappear when the search bar loses focus. The cart toolbar icon follows
 * App.CartItemCount and is rebuilt after each successful add.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.Pages.Entities;
using Dorriro.MobApp.SYROLIX.ViewModels.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Sales;
using Dorriro.MobApp.SYROLIX.Views;
namespace Dorriro.MobApp.SYROLIX.Pages.Sales
{
    public partial class ItemListPage : ItemListPageXaml
    {
        public ItemListPage(int modelId = 0, string modelName = "") : base()
        {
            InitializeComponent();
            Init(modelId, modelName);
        }

        /// <summary>
        /// Pushes a page chosen by menuItem.PageType and passes this page to it; a null item, or a
        /// PageType outside the three handled cases, does nothing.
        /// </summary>
        public async Task NavigateAsync(NavigationMenuItem menuItem)
        {
            if (menuItem != null)
            {
                switch (menuItem.PageType)
                {
                    case PageType.Entities:
                        await Navigation.PushAsync(new EntityListPage(menuItem, this));
                        break;
                    case PageType.Entity:
                        await Navigation.PushAsync(new EntityPage(menuItem, this));
                        break;
                    case PageType.Custom:
                        await Navigation.PushAsync(MainMenu.CreateCustomPage(menuItem, this));
                        break;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CreateToolbarItems();
            // The IsInitialized flag keeps entities from reloading when the user returns from a
            // pushed page, while the toolbar above is still refreshed so cart count changes made
            // elsewhere show up.
            if (ViewModel.IsInitialized) return;
            ViewModel.LoadEntitiesCommand.Execute(null);
            ViewModel.IsInitialized = true;

        }

        async void EntityItemTapped(object sender, ItemTappedEventArgs e)
        {
            await NavigateToItem(e.Item as SaleOrderModel);
        }

        void OnEntitySelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clears the selection as soon as it is set so no row stays highlighted; navigation
            // happens in EntityItemTapped instead.
            EntityListView.SelectedItem = null;
        }

        async void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            await ViewModel.ApplySearchFilter();
        }

        async void OnMyCartClicked()
        {
            await NavigateAsync(new NavigationMenuItem { PageType = PageType.Custom, CustomPageType = CustomPageType.MyCart });
        }

        async void OnSettingsClicked()
        {
            // The sheet lists the menu item titles, and the chosen title is matched back to the
            // first item with that title. Pressing Cancel returns "Cancel", which matches no item
            // unless one has that title, so NavigateAsync receives null and does nothing.
            var action = await DisplayActionSheet(null, "Cancel", null,
                                 ViewModel.MenuItems.Select(m => m.Title).ToArray());

            if (!string.IsNullOrEmpty(action))
                await NavigateAsync(ViewModel.MenuItems.Where(m => action.Equals(m.Title)).FirstOrDefault());
        }

        void OnQtyFocused(object sender, EventArgs e)
        {
            HideFilters();
        }

        public async void OnAddToCartTapped(object sender, EventArgs e)
        {
            try
            {
                // The clone is what goes to the cart, and the row's own Qty is then reset to 1 for
                // the next add. If the parameter is not a SaleOrderModel or AddToCart throws, an
                // alert shows the message and the Qty reset and toolbar rebuild are skipped.
                var saleOrderModel = ((Button)sender).CommandParameter as SaleOrderModel;
                await ViewModel.AddToCart(saleOrderModel.Clone());
                saleOrderModel.Qty = 1;
                CreateToolbarItems();
            }
            catch (Exception ex)
            {
                ex.Data["DebugInfo"] = "Add to cart failed";
                await DisplayAlert(null, ex.Message, "OK");
            }
        }

        void OnCategoryValueLabelSelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is chosen, which the clear button sets, and the name
            // becomes empty. Any other index reads CategoryNameList directly, so the picker's
            // items must keep that list's order.
            if (CategoryValueLabel.SelectedIndex > -1)
            {
                ViewModel.CategoryName = ViewModel.CategoryNameList[CategoryValueLabel.SelectedIndex];
            }
            else
            {
                ViewModel.CategoryName = string.Empty;
            }
        }

        void OnSubCategoryValueLabelSelectedIndexChanged(object sender, EventArgs e)
        {
            if (SubCategoryValueLabel.SelectedIndex > -1)
            {
                ViewModel.SubCategoryName = ViewModel.SubCategoryNameList[SubCategoryValueLabel.SelectedIndex];
            }
            else
            {
                ViewModel.SubCategoryName = string.Empty;
            }
        }

        void Init(int modelId, string modelName)
        {
            BindingContext = new ItemsViewModel(this, modelId);
            ViewModel.Title = modelName;

            // The search bar is the only control that brings the filters back, so filters hidden
            // by OnQtyFocused stay hidden until the search bar gains and then loses focus.
            SearchBar.Focused += (sender, e) =>
            {
                HideFilters();
            };

            SearchBar.Unfocused += (sender, e) =>
            {
                ShowFilters();
            };

            SearchClearButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    SearchBar.Text = string.Empty;
                })
            });

            CategoryClearButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    CategoryValueLabel.SelectedIndex = -1;
                })
            });

            SubCategoryClearButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    SubCategoryValueLabel.SelectedIndex = -1;
                })
            });
        }

        void CreateToolbarItems()
        {
            // Clearing first stops repeated calls from stacking duplicate toolbar items.
            ToolbarItems.Clear();
            var cartIconName = "shoppingcart";
            // Picks the cart icon by count: 0 gives "shoppingcart", 3 gives "shoppingcart3", and
            // 12 gives "shoppingcart10". A negative count also gets the plain icon.
            if (App.CartItemCount > 9)
            {
                cartIconName = "shoppingcart10";
            }
            else if (App.CartItemCount > 0)
            {
                cartIconName = "shoppingcart" + App.CartItemCount;
            }
            ToolbarItems.Add(new ToolbarItem
            {
                Text = "Cart",
                Icon = cartIconName,
                Command = new Command(OnMyCartClicked)
            });
            ToolbarItems.Add(new ToolbarItem
            {
                Text = "Settings",
                Icon = "settings",
                Command = new Command(OnSettingsClicked)
            });
        }

        void HideFilters()
        {
            CategoryContainer.IsVisible = false;
            SubCategoryContainer.IsVisible = false;
        }
        void ShowFilters()
        {
            CategoryContainer.IsVisible = true;
            SubCategoryContainer.IsVisible = true;
        }

        async Task NavigateToItem(SaleOrderModel saleOrderModel)
        {
            // A tapped item that is not a SaleOrderModel arrives here as null and opens nothing.
            if (saleOrderModel != null)
            {
                await Navigation.PushModalAsync(new ItemPage(saleOrderModel.ItemId, saleOrderModel.PartName, saleOrderModel.PartNo, 0, 1));
            }
        }
    }

    /// <summary>
    /// Fixes the generic ModelBoundContentPage base to ItemsViewModel so the partial ItemListPage
    /// can derive from a non-generic class.
    /// </summary>
    public abstract class ItemListPageXaml : ModelBoundContentPage<ItemsViewModel>
    {
        protected ItemListPageXaml()
        {
        }
    }
}
