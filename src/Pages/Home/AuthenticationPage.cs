/*
 * Builds a tabbed page, titled with the app title, whose tabs are SigninPage and then
 * RegisterPage. The "logo" image serves as both the page icon and a toolbar item.
 */
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.Statics;
using Dorriro.MobApp.SYROLIX.ViewModels.Home;
using Dorriro.MobApp.SYROLIX.Views;
using Dorriro.MobApp.SYROLIX.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Pages.Home
{
    //TabbedPage for showing the list of Signin and Register Page
    public class AuthenticationPage : TabbedPage
    {
        public AuthenticationPage()
        {
            Title = Strings.AppTitle;
            Icon = (FileImageSource)"logo";
            ToolbarItems.Add(new ToolbarItem() { Icon = (FileImageSource)"logo" });
            Children.Add(new SigninPage());
            Children.Add(new RegisterPage());
        }
    }
}
