// Stand-in for Xamarin.Forms' Android platform: Forms.Init, FormsAppCompatActivity and the screen
// that shows the app's pages. The screen sends each page it shows its Appearing (the page shown,
// and each page pushed, popped or shown modally later), records the alerts and action sheets,
// prints them, and answers an alert with its cancel button and an action sheet with the answer the
// user queued, else its cancel button.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            // Init here only installs these services and the phone idiom, unlike Xamarin.Forms on
            // Android, which also sets up the renderers and keeps the activity as its context.
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary();
            }
        }

        /// <summary>
        /// A phone screen of 1080 by 1920 pixels, held upright.
        /// </summary>
        class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            /// <summary>
            /// The action runs at once on the calling thread, unlike Xamarin.Forms on Android,
            /// which posts it to the UI thread's looper.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action)
            {
                action();
            }

            public Ticker CreateTicker()
            {
                return new TimerTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    default: return 14;
                }
            }

            /// <summary>
            /// Every view measures 0 by 0 in this stub, unlike Android, which measures the native
            /// view that renders it.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                return new SizeRequest(new Size(0, 0));
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                throw new NotSupportedException("The stand-in has no network.");
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                throw new NotSupportedException("The stand-in has no isolated storage.");
            }

            /// <summary>
            /// Opening a URI does nothing in this stub, unlike Android, which starts an activity to
            /// view it.
            /// </summary>
            public void OpenUriAction(Uri uri)
            {
            }

            public void QuitApplication()
            {
            }

            /// <summary>
            /// The callback runs on a thread-pool timer in this stub, not on the UI thread as on
            /// Android.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    if (!callback())
                        timer.Dispose();
                }, null, interval, interval);
            }
        }

        /// <summary>
        /// Drives animations at 60 frames a second, so they run to their end.
        /// </summary>
        class TimerTicker : Ticker
        {
            Timer _Timer;

            protected override void EnableTimer()
            {
                // Frames are signalled from a thread-pool timer every 16 ms, unlike Android, where
                // the ticker is driven on the UI thread.
                _Timer = new Timer(_ => SendSignals(), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                _Timer?.Dispose();
                _Timer = null;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Derives from Activity, unlike the public FormsAppCompatActivity, which derives from
    /// AppCompatActivity.
    /// </summary>
    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Starts the app and shows its main page.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Screen.Show(application);
        }
    }

    /// <summary>
    /// An alert or action sheet as the user saw it.
    /// </summary>
    public class Alert
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string[] Buttons { get; set; }
    }

    /// <summary>
    /// The phone's screen: shows the app's pages and its alerts.
    /// </summary>
    public static class Screen
    {
        static readonly object Subscriber = new object();
        static readonly Queue<string> ActionSheetAnswers = new Queue<string>();
        static readonly HashSet<NavigationPage> WatchedPages = new HashSet<NavigationPage>();

        /// <summary>
        /// Every alert and action sheet shown since the app was loaded, oldest first.
        /// </summary>
        public static List<Alert> Alerts { get; } = new List<Alert>();

        public static Application Application { get; private set; }

        /// <summary>
        /// The page on top: the newest modal page, else the main page.
        /// </summary>
        public static Page CurrentPage => Application?.NavigationProxy.ModalStack.LastOrDefault() ?? Application?.MainPage;

        /// <summary>
        /// The user's answer to the next action sheet.
        /// </summary>
        public static void QueueActionSheetAnswer(string answer)
        {
            lock (ActionSheetAnswers)
                ActionSheetAnswers.Enqueue(answer);
        }

        internal static void Show(Application application)
        {
            Application = application;
            lock (Alerts)
                Alerts.Clear();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, alert) =>
            {
                Record(alert.Title, alert.Message, new[] { alert.Accept, alert.Cancel });
                // Every alert is answered at once with its cancel result, unlike Android, which
                // shows a dialog and waits for a tap.
                alert.SetResult(false);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, sheet) =>
            {
                Record(sheet.Title, null, sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).ToArray());
                string answer;
                lock (ActionSheetAnswers)
                    answer = ActionSheetAnswers.Count > 0 ? ActionSheetAnswers.Dequeue() : sheet.Cancel;
                sheet.SetResult(answer);
            });

            application.DescendantAdded += (sender, e) => Watch(e.Element);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Appear(application.MainPage);
            };
            application.ModalPushed += (sender, e) => Appear(e.Modal);
            application.ModalPopped += (sender, e) =>
            {
                e.Modal.SendDisappearing();
                Appear(CurrentPage);
            };
            foreach (var element in application.Descendants())
                Watch(element);

            application.SendStart();
            Appear(application.MainPage);
        }

        static void Record(string title, string message, string[] buttons)
        {
            var alert = new Alert { Title = title, Message = message, Buttons = buttons.Where(b => b != null).ToArray() };
            lock (Alerts)
                Alerts.Add(alert);
            Console.WriteLine("[alert] " + title + ": " + message + " [" + string.Join(" | ", alert.Buttons) + "]");
        }

        static void Watch(Element element)
        {
            foreach (Element child in ((IElementController)element).LogicalChildren)
                Watch(child);
            if (element is Page page)
                page.IsPlatformEnabled = true;
            if (element is NavigationPage navigationPage && WatchedPages.Add(navigationPage))
            {
                navigationPage.Pushed += (sender, e) =>
                {
                    navigationPage.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault()?.SendDisappearing();
                    Appear(e.Page);
                };
                navigationPage.Popped += (sender, e) =>
                {
                    e.Page.SendDisappearing();
                    Appear(navigationPage.CurrentPage);
                };
                navigationPage.PoppedToRoot += (sender, e) => Appear(navigationPage.CurrentPage);
            }
        }

        /// <summary>
        /// Shows a page as Android's renderers do: it and the pages it holds get their Appearing.
        /// </summary>
        static void Appear(Page page)
        {
            if (page == null)
                return;
            Watch(page);
            page.SendAppearing();
            if (page is FlyoutPage flyoutPage)
            {
                flyoutPage.Flyout.SendAppearing();
                flyoutPage.Detail.SendAppearing();
            }
        }
    }
}
