/*
 * Hosts the Xamarin.Forms app in a single Android activity and passes activity results on to
 * platform services. OnCreate publishes the instance through the static DefaultActivity, swaps the
 * splash theme for the main one and registers crash and update reporting. It then initializes
 * Forms and loads App. OnActivityResult forwards every result to ActivityResult subscribers, so
 * services that start activities can receive results without subclassing this activity.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Dorriro.MobApp.SYROLIX.Droid;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        static MainActivity _DefaultActivity;

        public event EventHandler<ActivityResultEventArgs> ActivityResult;

        public static MainActivity DefaultActivity
        {
            get
            {
                return _DefaultActivity;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
			// Set first so that services created while App loads can already reach the activity
			// through DefaultActivity.
			_DefaultActivity = this;

            // The attribute shows the splash theme at launch; switching before base.OnCreate makes
            // the main theme apply to the views inflated afterwards.
            base.SetTheme(Resource.Style.MyTheme_Main);
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            HockeyApp.CrashManager.Register(this, Constants.HOCKEYAPP_APPID);
            HockeyApp.UpdateManager.Register(this, Constants.HOCKEYAPP_APPID);


            base.OnCreate(bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Handlers receive every result whatever its request code, so each must filter by
            // RequestCode itself.
            if (ActivityResult != null)
            {
                ActivityResult(this, new ActivityResultEventArgs()
                {
                    RequestCode = requestCode,
                    ResultCode = resultCode,
                    Data = data
                });
            }
        }
    }

    public class ActivityResultEventArgs : EventArgs
    {
        public int RequestCode { get; set; }
        public Result ResultCode { get; set; }
        public Android.Content.Intent Data { get; set; }
    }
}
