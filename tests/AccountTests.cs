using System;
using System.Linq;
using Dorriro.MobApp.SYROLIX;
using Dorriro.MobApp.SYROLIX.Pages.Home;
using Xamarin.Forms;
using Xunit;
using static Dorriro.Tests.Phone;

namespace Dorriro.Tests
{
    public class AccountTests
    {
        [Fact]
        public void LaunchWithNothingStoredShowsSignInAndRegisterTabs()
        {
            Wipe();
            Start();

            var tabs = Wait(() => Screen() as AuthenticationPage);
            Assert.Equal(new[] { "LOGIN", "REGISTER" }, tabs.Children.Select(c => c.Title));
            Assert.IsType<SigninPage>(Shown);
        }

        [Fact]
        public void SignInKeepsTheUserSignedInAcrossARestart()
        {
            StartSignedIn();

            Assert.EndsWith(" Thanks", Alerts.Last(a => a.Title == "Signin").Message);
            Assert.Equal("Home", Shown.Title);

            Start();
            Assert.IsType<RootPageMaster>(Wait(() => Xamarin.Forms.Platform.Android.Screen.Application.MainPage as RootPageMaster));
        }

        static Page Screen()
        {
            return (Xamarin.Forms.Platform.Android.Screen.CurrentPage as NavigationPage)?.CurrentPage;
        }
    }
}
