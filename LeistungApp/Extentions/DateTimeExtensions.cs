/*
 * Formats TimeSpans into localized label text and strips a DateTime down to the hour and minute of
 * its time of day.
 */
using System;
using LeistungApp.Localization;
using Xamarin.Forms.Internals;

namespace LeistungApp.Extentions
{
    [Preserve(AllMembers = true)]
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Days fold into the hour count through the truncated TotalHours. For example, 1 day 2 h 5
        /// min 7 s passes 26, 5 and 7 to the format.
        /// </summary>
        public static String HumanizeHoursAndMinutes(this TimeSpan span)
        {
            var hours = (Int32)Math.Truncate(span.TotalHours);
            var minutes = span.Minutes;
            var seconds = span.Seconds;
            return String.Format(AppResources.TimeRecordingViewLabelFormatDateTime, hours, minutes, seconds);
        }

        public static String ToWorkedHoursAndMinutes(this TimeSpan span, DateTime startDate)
        {
            var hours = (Int32)Math.Truncate(span.TotalHours);
            var minutes = span.Minutes;
            return String.Format(AppResources.TimeRecordingViewLabelFormatWorkedDateTime, startDate, hours, minutes);
        }

        /// <summary>
        /// Date, seconds and milliseconds are dropped, so 14:37:59 on any date becomes 14:37:00.
        /// </summary>
        public static TimeSpan GetTimeOfDayWithoutSecond(this DateTime self)
        {
            return new TimeSpan(self.TimeOfDay.Hours, self.TimeOfDay.Minutes, 0);
        }
    }
}
