using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Android.App;
using Dorriro.MobApp.SYROLIX.Droid;
using PortalServer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorriro.Tests
{
    /// <summary>
    /// The user's phone: the app started on the Android stand-in, its local database in a folder of
    /// its own, and the portal stand-in on a free loopback port.
    /// </summary>
    static class Phone
    {
        static Phone()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var portal = new Portal(Path.Combine(AppContext.BaseDirectory, "portal-data.json"));
            portal.Start(port);
            Environment.SetEnvironmentVariable("PORTAL_REST_URL", portal.Url);
        }

        /// <summary>
        /// A phone on which the app was never used: a new home, whose documents folder gets the
        /// app's files.
        /// </summary>
        public static void Wipe()
        {
            var home = Path.Combine(Path.GetTempPath(), "dorriro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
        }

        /// <summary>
        /// The user starts the app, as Android does it.
        /// </summary>
        public static MainActivity Start()
        {
            // As in a new process, DependencyService holds none of the last start's services.
            var dependencyService = typeof(DependencyService);
            var flags = BindingFlags.Static | BindingFlags.NonPublic;
            dependencyService.GetField("s_initialized", flags).SetValue(null, false);
            ((IList)dependencyService.GetField("DependencyTypes", flags).GetValue(null)).Clear();
            ((IDictionary)dependencyService.GetField("DependencyImplementations", flags).GetValue(null)).Clear();
            return Activity.Launch<MainActivity>();
        }

        /// <summary>
        /// Registers a new user of India, speaking English, with the password "secret1"; returns
        /// the email.
        /// </summary>
        public static string NewUser()
        {
            Wipe();
            Start();
            var email = "user." + Guid.NewGuid().ToString("N") + "@example.com";
            var detail = new Dorriro.MobApp.SYROLIX.Models.UserDetailModel { FirstName = "Asha", LastName = "Rao", EmailId = email, MobileNo = "5550123", Password = "secret1", Country = "1", Language = "1" };
            Assert.True(DependencyService.Get<Dorriro.MobApp.SYROLIX.IAuthenticationService>().Register(detail).Result);
            return email;
        }

        /// <summary>
        /// The user opens an item of the home page's menu; returns the page it opens.
        /// </summary>
        public static Page OpenMenuItem(string title)
        {
            var home = Wait(() => Shown as Dorriro.MobApp.SYROLIX.Pages.Home.HomePage);
            var menu = Descendants(home).OfType<ListView>().Last();
            TapRow(menu, Dorriro.MobApp.SYROLIX.MainMenu.MenuItems.First(m => m.Title == title));
            return Wait(() => Shown == home ? null : Shown);
        }

        /// <summary>
        /// A new user signs in through the sign-in page; returns when the home page shows.
        /// </summary>
        public static MainActivity StartSignedIn(string email = "demo.user@example.com", string password = "<demo-password>")
        {
            Wipe();
            var activity = Start();
            var signin = Wait(() => Shown as Dorriro.MobApp.SYROLIX.Pages.Home.SigninPage);
            Entries(signin)[0].Text = email;
            Entries(signin)[1].Text = password;
            Named<Button>(signin, "SignInButton").SendClicked();
            Wait(() => Screen.Application.MainPage as Dorriro.MobApp.SYROLIX.RootPageMaster);
            return activity;
        }

        /// <summary>
        /// The page the user sees: the newest modal page, else the main page, down through the
        /// navigation stacks, tabs and the menu's detail page.
        /// </summary>
        public static Page Shown => Visible(Screen.CurrentPage);

        static Page Visible(Page page)
        {
            switch (page)
            {
                case NavigationPage navigationPage:
                    return Visible(navigationPage.CurrentPage);
                case TabbedPage tabbedPage:
                    return Visible(tabbedPage.CurrentPage);
                case FlyoutPage flyoutPage:
                    return Visible(flyoutPage.Detail);
            }
            return page;
        }

        public static List<Alert> Alerts => Screen.Alerts;

        /// <summary>
        /// The user does something that ends in an alert; returns the alert's message.
        /// </summary>
        public static string AlertAfter(Action action)
        {
            int before = Screen.Alerts.Count;
            action();
            return Wait(() => Screen.Alerts.Count > before ? Screen.Alerts.Last().Message : null);
        }

        /// <summary>
        /// Waits up to ten seconds for the probe to give a value (non-null, not false).
        /// </summary>
        public static T Wait<T>(Func<T> probe)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                T value = default(T);
                try
                {
                    value = probe();
                }
                catch (Exception) when (DateTime.UtcNow < end)
                {
                }
                if (!EqualityComparer<T>.Default.Equals(value, default(T)))
                    return value;
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Nothing came: " + probe.Method.Name);
                Thread.Sleep(50);
            }
        }

        public static IEnumerable<Element> Descendants(Element element)
        {
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        public static List<Entry> Entries(Page page)
        {
            return Descendants(page).OfType<Entry>().ToList();
        }

        public static T Named<T>(Element page, string name) where T : Element
        {
            return page.FindByName<T>(name);
        }

        /// <summary>
        /// The user taps a view that has a tap gesture.
        /// </summary>
        public static void Tap(View view)
        {
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
            tap.Command.Execute(tap.CommandParameter);
        }

        /// <summary>
        /// The user picks a picker's item by its text.
        /// </summary>
        public static void Pick(Picker picker, string item)
        {
            picker.SelectedIndex = Wait(() => picker.Items.Contains(item)) ? picker.Items.IndexOf(item) : -1;
        }

        /// <summary>
        /// The user taps the row of a list view that shows the item.
        /// </summary>
        public static void TapRow(ListView listView, object item)
        {
            var index = listView.ItemsSource.Cast<object>().ToList().IndexOf(item);
            listView.NotifyRowTapped(index, null);
        }
    }
}
