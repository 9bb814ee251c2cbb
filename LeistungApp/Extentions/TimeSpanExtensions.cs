/*
 * Keeps only hours and minutes, so days and seconds are dropped: 1.02:30:45 becomes 02:30:00.
 */
using System;
using Xamarin.Forms.Internals;

namespace LeistungApp.Extentions
{
    [Preserve(AllMembers = true)]
    public static class TimeSpanExtensions
    {
        public static TimeSpan GetTimeWithoutSecond(this TimeSpan self)
        {
            return new TimeSpan(self.Hours, self.Minutes, 0);
        }
    }
}
