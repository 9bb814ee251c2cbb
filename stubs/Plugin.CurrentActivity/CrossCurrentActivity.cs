// Stand-in for Plugin.CurrentActivity: the current activity, tracked through the application's activity
// lifecycle callbacks once Init has been called.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }

        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        sealed class CurrentActivityImplementation : Java.Lang.Object, ICurrentActivity, Application.IActivityLifecycleCallbacks
        {
            public Activity Activity { get; private set; }

            public void Init(Application application) => application.RegisterActivityLifecycleCallbacks(this);

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
        }
    }
}
