// Stand-in for Mindscape.Raygun4Net (Xamarin.Android): crash reports and timings are written to the
// device log (stderr) instead of being sent to Raygun.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Util;
using Mindscape.Raygun4Net.Messages;

namespace Mindscape.Raygun4Net
{
    public enum RaygunPulseEventType
    {
        ViewLoaded,
        NetworkCall,
    }

    public class RaygunClient
    {
        const string Tag = "Raygun";

        RaygunClient()
        {
        }

        public static RaygunClient Current { get; private set; }

        /// <summary>The user the following reports are about; null for none.</summary>
        public RaygunIdentifierMessage UserInfo { get; set; }

        /// <summary>The API key is where the reports would go; this device keeps them in its log.</summary>
        public static RaygunClient Initialize(string apiKey) => Current = new RaygunClient();

        /// <summary>Reports the exceptions that nothing caught.</summary>
        public RaygunClient AttachCrashReporting()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Send(e.ExceptionObject as Exception, new[] { "UnhandledException" });
            TaskScheduler.UnobservedTaskException += (s, e) => Send(e.Exception, new[] { "UnobservedTaskException" });
            return this;
        }

        public void SendInBackground(Exception exception, IList<string> tags) => Task.Run(() => Send(exception, tags));

        public void SendPulseTimingEvent(RaygunPulseEventType eventType, string name, long milliseconds) =>
            Log.Info(Tag, $"timing {eventType} {name}: {milliseconds} ms");

        void Send(Exception exception, IList<string> tags)
        {
            var user = UserInfo == null ? "anonymous" : UserInfo.IsAnonymous ? $"anonymous ({UserInfo.Identifier})" : $"{UserInfo.Identifier} ({UserInfo.FullName})";
            Log.Error(Tag, $"report [{string.Join(", ", tags)}] user {user}: {exception}");
        }
    }
}

namespace Mindscape.Raygun4Net.Messages
{
    public class RaygunIdentifierMessage
    {
        public RaygunIdentifierMessage(string user)
        {
            Identifier = user;
        }

        public string Identifier { get; }
        public bool IsAnonymous { get; set; }
        public string FullName { get; set; }
    }
}
