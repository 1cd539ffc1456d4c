using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Pages.Base
{
    /// <summary>
    /// The navigation stack of the app's pages.
    /// </summary>
    public class AppNavigationPage : NavigationPage
    {
        public AppNavigationPage(Page root) : base(root)
        {
        }
    }
}
