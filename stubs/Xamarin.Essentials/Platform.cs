// Stand-in for Xamarin.Essentials on Android (Platform only): the application context and the current
// activity, tracked through the application's activity lifecycle callbacks.
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Context AppContext => Application.Context;

        /// <summary>The activity created last, or null before one is.</summary>
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Application application) =>
            application.RegisterActivityLifecycleCallbacks(new ActivityLifecycleListener());

        sealed class ActivityLifecycleListener : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => CurrentActivity = activity;
        }
    }
}
