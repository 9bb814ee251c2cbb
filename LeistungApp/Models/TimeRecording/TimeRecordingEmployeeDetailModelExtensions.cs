/*
 * Derives the state and duration of a time recording entry and tests two entries for overlap.
 * Duration and overlap work on the time of day cut to whole minutes via GetTimeOfDayWithoutSecond,
 * so the date part of Start and End is ignored there. GetWorkingDuration builds on
 * GetDisplayedDuration and returns zero for pauses. Entries missing Start or End give zero
 * duration and never overlap.
 */
using System;
using LeistungApp.Extentions;
using LeistungApp.Views.RapportEdit.TimeRecordingEditor;
using Newtonsoft.Json;

using Xamarin.Forms.Internals;

namespace LeistungApp.Models.TimeRecording
{
    [Preserve(AllMembers = true)]
    public static class TimeRecordingEmployeeDetailModelExtensions
    {
        /// <summary>
        /// An entry counts as a pause exactly when WageTypeGroup is 5.
        /// </summary>
        public static bool IsPause(this TimeRecordingEmployeeDetailModel self)
        {
            return self.WageTypeGroup == 5;
        }

        /// <summary>
        /// Unlike the other checks, this compares full DateTime values, so date and seconds matter
        /// here; equal Start and End is not complete.
        /// </summary>
        public static bool IsCompleted(this TimeRecordingEmployeeDetailModel self)
        {
            return self.Start.HasValue && self.End.HasValue && !string.IsNullOrEmpty(self.WageTypeTitle) && (self.Start.Value < self.End.Value);
        }

        public static Decimal GetWorkingDuration(this TimeRecordingEmployeeDetailModel self)
        {
            if (IsPause(self))
            {
                return Decimal.Zero;
            }

            return GetDisplayedDuration(self);
        }

        public static Decimal GetDisplayedDuration(this TimeRecordingEmployeeDetailModel self)
        {
            if (self.WageType == WageType.Undefined)
            {
                return Decimal.Zero;
            }

            if (!self.Start.HasValue || !self.End.HasValue)
            {
                return Decimal.Zero;
            }

            // Both times are cut to minutes, so 08:15:30 to 12:45:10 becomes 08:15 to 12:45, which
            // is 4.5 hours, returned as 4.5m.
            var startWithoutSecond = self.Start.Value.GetTimeOfDayWithoutSecond();
            var endWithoutSecond = self.End.Value.GetTimeOfDayWithoutSecond();

            // Since dates are dropped, an entry from 22:00 to 02:00 the next day ends before it
            // starts and yields zero.
            if (endWithoutSecond < startWithoutSecond)
            {
                return Decimal.Zero;
            }

            return Convert.ToDecimal((endWithoutSecond - startWithoutSecond).TotalHours);
        }

        /// <summary>
        /// Intervals that merely touch, such as 08:00–10:00 and 10:00–12:00, fail every strict test
        /// and do not overlap. Identical intervals match the last test. The same times on different
        /// days still overlap.
        /// </summary>
        public static bool IsOverlapping(this TimeRecordingEmployeeDetailModel self, TimeRecordingEmployeeDetailModel other)
        {
            if (!self.Start.HasValue || !self.End.HasValue)
            {
                return false;
            }

            if (!other.Start.HasValue || !other.End.HasValue)
            {
                return false;
            }

            var firstStartWithoutSecond = self.Start.Value.GetTimeOfDayWithoutSecond();
            var firstEndWithoutSecond = self.End.Value.GetTimeOfDayWithoutSecond();
            var secondStartWithoutSecond = other.Start.Value.GetTimeOfDayWithoutSecond();
            var secondEndWithoutSecond = other.End.Value.GetTimeOfDayWithoutSecond();

            if (firstEndWithoutSecond > secondStartWithoutSecond && firstEndWithoutSecond < secondEndWithoutSecond)
            {
                return true;
            }

            if (secondEndWithoutSecond > firstStartWithoutSecond && secondEndWithoutSecond < firstEndWithoutSecond)
            {
                return true;
            }

            if (firstStartWithoutSecond > secondStartWithoutSecond && firstStartWithoutSecond < secondEndWithoutSecond)
            {
                return true;
            }

            if (secondStartWithoutSecond > firstStartWithoutSecond && secondStartWithoutSecond < firstEndWithoutSecond)
            {
                return true;
            }

            if (firstStartWithoutSecond < secondStartWithoutSecond && firstEndWithoutSecond > secondEndWithoutSecond)
            {
                return true;
            }

            if (secondStartWithoutSecond < firstStartWithoutSecond && secondEndWithoutSecond > firstEndWithoutSecond)
            {
                return true;
            }

            if (firstStartWithoutSecond == secondStartWithoutSecond && firstEndWithoutSecond == secondEndWithoutSecond)
            {
                return true;
            }

            return false;
        }
    }
}
