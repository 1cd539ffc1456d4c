using System.Collections.Generic;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.Dialogs;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.Pages.Home;
using Dorriro.MobApp.SYROLIX.Pages.Sales;
using Dorriro.MobApp.SYROLIX.Services;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX
{
    /// <summary>
    /// The app: creates its services, then shows the splash, which moves on to the home page when a
    /// sign-in is stored and to the sign-in pages when not.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            DependencyService.Register<ICacheService, InMemoryCacheService>();
            DependencyService.RegisterSingleton<IPortalRestService>(new PortalRestService());
            DependencyService.RegisterSingleton<IAuthenticationService>(new AuthenticationService());

            ShowStart();
        }

        /// <summary>
        /// Set when the home page must load its orders again, past the cache.
        /// </summary>
        public static bool RefreshHomeData { get; set; }

        public static long CartItemCount { get; set; }

        /// <summary>
        /// The one cart page, made after sign-in.
        /// </summary>
        public static MyCartPage MyCartPage { get; set; }

        public static Messenger Messenger { get; } = new Messenger();

        public static Dictionary<string, string> MultilingualResource { get; } = new Dictionary<string, string> { ["Ok"] = "Ok" };

        /// <summary>
        /// Back to the start: the splash page.
        /// </summary>
        public void ShowStart()
        {
            var splashPage = new SplashPage();
            splashPage.Appearing += async (sender, e) => await OnSplashAppearing(splashPage);
            MainPage = new AppNavigationPage(splashPage);
        }

        async Task OnSplashAppearing(SplashPage splashPage)
        {
            if (DependencyService.Get<IAuthenticationService>().IsAuthenticated)
            {
                MyCartPage = new MyCartPage();
                MainPage = new RootPageMaster();
            }
            else
            {
                await splashPage.Navigation.PushAsync(new AuthenticationPage());
            }
        }
    }
}
