/*
 * Sets a MenuPage, given this page so it can navigate, as master, and the home page inside
 * navigation as detail.
 */
using Xamarin.Forms;

using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.Pages.Home;

namespace Dorriro.MobApp.SYROLIX
{
    public class RootPageMaster : MasterDetailPage
    {
        public RootPageMaster()
        {
            Master = new MenuPage(this);
            Detail = new AppNavigationPage(new HomePage());
        }
    }
}
