// Does what Android does when the user starts the app: creates MainActivity, runs its OnCreate
// (which loads the app) and shows the app's page; then prints which page the app shows.
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Dorriro.MobApp.SYROLIX;
using Dorriro.MobApp.SYROLIX.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

Activity.Launch<MainActivity>();

// The splash page moves on by itself once it appears.
for (int i = 0; i < 50 && Shown(Screen.CurrentPage) is SplashPage; i++)
    Thread.Sleep(100);

Page page = Shown(Screen.CurrentPage);
Console.WriteLine("The app shows: " + page.GetType().Name + Parts(page));

static Page Shown(Page page)
{
    return page is NavigationPage navigationPage ? Shown(navigationPage.CurrentPage) : page;
}

static string Parts(Page page)
{
    switch (page)
    {
        case TabbedPage tabbedPage:
            return " with the tabs " + string.Join(", ", tabbedPage.Children.Select(c => c.Title));
        case FlyoutPage flyoutPage:
            return " with " + Shown(flyoutPage.Detail).Title + " and the menu";
    }
    return string.Empty;
}
