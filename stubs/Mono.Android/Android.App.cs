// Stand-in for Android.App of Mono.Android: the application and activity classes Android creates, their
// manifest attributes, the activity lifecycle callbacks, and Instrumentation, which the host uses to
// start them as Android does.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Application : Context
    {
        static Application? s_current;
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>Android creates the one application object of the process through this constructor.</summary>
        public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            s_current = this;
        }

        /// <summary>The application context of the process.</summary>
        public static Context Context => s_current ?? throw new InvalidOperationException("No application has been created.");

        public virtual void OnCreate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);

        internal void DispatchActivityCreated(Activity activity, Bundle? savedInstanceState)
        {
            foreach (var callback in _callbacks.ToArray())
            {
                callback.OnActivityCreated(activity, savedInstanceState);
            }
        }

        /// <summary>
        /// Only the created callback exists here. Android's interface also has started, resumed,
        /// paused, stopped, save-instance-state and destroyed callbacks, and none of the lifecycle
        /// methods below notify any callback.
        /// </summary>
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle? savedInstanceState);
        }
    }

    public class Activity : Context
    {
        public Application Application => (Application)global::Android.App.Application.Context;

        protected internal virtual void OnCreate(Bundle? savedInstanceState)
        {
            Application.DispatchActivityCreated(this, savedInstanceState);
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnStop()
        {
        }

        protected internal virtual void OnRestart()
        {
        }

        protected internal virtual void OnResume()
        {
        }
    }

    /// <summary>Android's own calls into the application and its activities.</summary>
    public class Instrumentation : Java.Lang.Object
    {
        public void CallApplicationOnCreate(Application app) => app.OnCreate();

        public void CallActivityOnCreate(Activity activity, Bundle? icicle) => activity.OnCreate(icicle);

        public void CallActivityOnPause(Activity activity) => activity.OnPause();

        public void CallActivityOnStop(Activity activity) => activity.OnStop();

        public void CallActivityOnRestart(Activity activity) => activity.OnRestart();

        public void CallActivityOnResume(Activity activity) => activity.OnResume();
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
        public string? Icon { get; set; }
        public string? Label { get; set; }
        public string? Theme { get; set; }
        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }
}
