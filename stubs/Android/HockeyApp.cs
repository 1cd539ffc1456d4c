// Stand-in for the HockeyApp crash-report and update service, which is retired: registering
// accepts the app and does nothing, with no network.
using Android.App;
using Android.Content;

namespace HockeyApp
{
    public static class CrashManager
    {
        public static void Register(Context context, string appId)
        {
        }
    }

    public static class UpdateManager
    {
        public static void Register(Activity activity, string appId)
        {
        }
    }
}
