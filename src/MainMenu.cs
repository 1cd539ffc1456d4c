/*
 * Holds the fixed list of menu entries and turns a tapped entry into the page to push. Every entry
 * is of PageType.Custom, so CreateCustomPage picks the page by CustomPageType alone, and HomePage
 * pushes whatever it returns.
 */
using System.Collections.Generic;
using Dorriro.MobApp.SYROLIX.Pages.Misc;
using Dorriro.MobApp.SYROLIX.Pages.Sales;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX
{
    /// <summary>
    /// The app's menu, shown on the home page and under an item list's Settings.
    /// </summary>
    public static class MainMenu
    {
        /// <summary>
        /// Six entries, shown in this order. Each has its own CustomPageType, so every one is
        /// handled by CreateCustomPage.
        /// </summary>
        public static List<NavigationMenuItem> MenuItems { get; } = new List<NavigationMenuItem>
        {
            new NavigationMenuItem { Title = "My Cart", Icon = "shoppingcart", PageType = PageType.Custom, CustomPageType = CustomPageType.MyCart },
            new NavigationMenuItem { Title = "My Orders", Icon = "myorders", PageType = PageType.Custom, CustomPageType = CustomPageType.MyOrders },
            new NavigationMenuItem { Title = "Nearby Dealers", Icon = "dealers", PageType = PageType.Custom, CustomPageType = CustomPageType.NearByDealers },
            new NavigationMenuItem { Title = "User Settings", Icon = "settings", PageType = PageType.Custom, CustomPageType = CustomPageType.UserSettings },
            new NavigationMenuItem { Title = "Change Password", Icon = "password", PageType = PageType.Custom, CustomPageType = CustomPageType.ChangePassword },
            new NavigationMenuItem { Title = "Logout", Icon = "logout", PageType = PageType.Custom, CustomPageType = CustomPageType.Logout }
        };

        /// <summary>
        /// The page a custom menu item opens; null for an item of no known page.
        /// </summary>
        public static Page CreateCustomPage(NavigationMenuItem menuItem, Page ownerPage)
        {
            switch (menuItem.CustomPageType)
            {
                // My Cart gives back the one shared cart page that App makes at sign-in rather
                // than a new page, so each visit shows the same instance. After log-out,
                // App.MyCartPage is null.
                case CustomPageType.MyCart:
                    return App.MyCartPage;
                case CustomPageType.MyOrders:
                    return new MyOrdersPage();
                // These pages are made fresh on each tap and get the tapped menu item.
                case CustomPageType.NearByDealers:
                    return new NearByDealersPage(menuItem);
                case CustomPageType.UserSettings:
                    return new UserSettingsPage(menuItem);
                case CustomPageType.ChangePassword:
                    return new ChangePasswordPage(menuItem);
                case CustomPageType.Logout:
                    return new LogoutPage(menuItem);
            }
            // Reached only for a CustomPageType value outside the six named cases.
            return null;
        }
    }
}
