using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
        static readonly string Home = Path.Combine(Path.GetTempPath(), "dorriro-tests-" + Guid.NewGuid().ToString("N"));

        static Phone()
        {
            // The app's files go to the documents folder of the phone's home.
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Home);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var portal = new Portal(Path.Combine(AppContext.BaseDirectory, "portal-data.json"));
            portal.Start(port);
            Environment.SetEnvironmentVariable("PORTAL_REST_URL", portal.Url);
        }

        /// <summary>
        /// A phone on which the app was never used: no local database.
        /// </summary>
        public static void Wipe()
        {
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ObritiaGlobalSQLite"));
        }

        /// <summary>
        /// The user starts the app, as Android does it.
        /// </summary>
        public static MainActivity Start()
        {
            return Activity.Launch<MainActivity>();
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

        public static string LastAlert => Wait(() => Screen.Alerts.LastOrDefault())?.Message;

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
