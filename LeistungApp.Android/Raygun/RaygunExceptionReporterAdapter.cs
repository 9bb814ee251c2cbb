/*
 * Sends the app's error reports and timing measurements to Raygun through the shared
 * RaygunClient.Current. The user identity set or cleared here is state on that client, and the two
 * Log overloads copy the caller's tags and add "nonfatal" before sending the report in the
 * background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LeistungApp.Adapters;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Messages;
using Plugin.CurrentActivity;
using Xamarin.Forms.Internals;

namespace LeistungApp.Raygun
{
    [Preserve(AllMembers = true)]
    public class RaygunExceptionReporterAdapter : IExceptionReporterAdapter,
                                                  INetworkStatsAdapter
    {
        /// <summary>
        /// Crash reporting API Key
        /// </summary>
        public const string ApiKey = "YOUR_RAYGUN_API_KEY";

        public void SetUserInfo(string userId, string userFullName)
        {
            // Replaces any earlier identity with a named, non-anonymous one.
            RaygunClient.Current.UserInfo = new RaygunIdentifierMessage(userId)
            {
                IsAnonymous = false,
                FullName = userFullName
            };
        }

        public void RemoveUserInfo() => RaygunClient.Current.UserInfo = null;

        public void Log(Exception e, params string[] tags)
        {
            // ToList copies the caller's array and throws if tags is null; calling Log(e) with no
            // tags gives just ["nonfatal"].
            var tagList = tags.ToList();
            tagList.Add("nonfatal");
            RaygunClient.Current.SendInBackground(e, tagList);
        }

        public void Log(Exception e, IList<string> tags)
        {
            // Copied as in the overload above, so the caller's list, read-only or not, stays as it is.
            var tagList = tags.ToList();
            // Appended without checking for duplicates, so a caller's own "nonfatal" tag is sent
            // twice.
            tagList.Add("nonfatal");
            RaygunClient.Current.SendInBackground(e, tagList);
        }

        public void LogNetworkCall(string name, long milliseconds)
        {
            // The name and milliseconds are passed through unchanged.
            RaygunClient.Current.SendPulseTimingEvent(RaygunPulseEventType.NetworkCall, name, milliseconds);
        }

        public void LogViewLoaded(string name, long milliseconds)
        {
            RaygunClient.Current.SendPulseTimingEvent(RaygunPulseEventType.ViewLoaded, name, milliseconds);
        }
    }
}
