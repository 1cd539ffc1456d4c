/*
 * Lays out the home page in code and loads its orders through HomeViewModel. Banners, orders and
 * menu are stacked vertically and bound to the view model's Pages, Orders and MenuItems. Tapping a
 * menu item pushes the page that MainMenu.CreateCustomPage makes for it.
 */
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Home;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Pages.Home
{
    /// <summary>
    /// The home page: the banners, the user's orders and the menu items.
    /// </summary>
    public class HomePage : ModelBoundContentPage<HomeViewModel>
    {
        public HomePage()
        {
            BindingContext = new HomeViewModel(this);
            Title = "Home";

            var banners = new StackLayout { Orientation = StackOrientation.Horizontal };
            banners.SetBinding(BindableLayout.ItemsSourceProperty, nameof(HomeViewModel.Pages));
            // Each banner becomes an image whose source and background come from a BannerModel.
            BindableLayout.SetItemTemplate(banners, new DataTemplate(() =>
            {
                var image = new Image();
                image.SetBinding(Image.SourceProperty, nameof(Models.BannerModel.PromoImage));
                image.SetBinding(BackgroundColorProperty, nameof(Models.BannerModel.Background));
                return image;
            }));

            var ordersView = new ListView { ItemTemplate = new DataTemplate(typeof(TextCell)) };
            // Each order row shows its OrderID as the main text and its Name beneath it.
            ordersView.ItemTemplate.SetBinding(TextCell.TextProperty, new Binding(nameof(OrderDetail.OrderID)));
            ordersView.ItemTemplate.SetBinding(TextCell.DetailProperty, new Binding(nameof(OrderDetail.Name)));
            ordersView.SetBinding(ListView.ItemsSourceProperty, nameof(HomeViewModel.Orders));

            var menuView = new ListView { ItemTemplate = new DataTemplate(typeof(TextCell)) };
            menuView.ItemTemplate.SetBinding(TextCell.TextProperty, new Binding(nameof(NavigationMenuItem.Title)));
            menuView.SetBinding(ListView.ItemsSourceProperty, nameof(HomeViewModel.MenuItems));
            // The tapped item is cast to NavigationMenuItem, so MenuItems must hold only those.
            menuView.ItemTapped += async (sender, e) => await Navigation.PushAsync(MainMenu.CreateCustomPage((NavigationMenuItem)e.Item, this));

            Content = new StackLayout { Children = { banners, ordersView, menuView } };
        }

        /// <summary>
        /// The orders load on the first appearance, and again after App.RefreshHomeData was set.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (ViewModel.IsInitialized && !App.RefreshHomeData)
                return;
            // This is set before the await so that, unless a refresh was asked for, an appearance
            // during the load returns early. RefreshHomeData is cleared only when the load ends.
            // For example, it is set true, the page reappears, the orders reload, and the flag
            // goes back to false.
            ViewModel.IsInitialized = true;
            await ViewModel.ExecuteLoadEntitiesCommand();
            App.RefreshHomeData = false;
        }
    }
}
