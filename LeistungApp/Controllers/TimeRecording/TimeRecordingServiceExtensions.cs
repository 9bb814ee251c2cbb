/*
 * Helpers over ITimeRecordingService for a report's time entries: summing an employee's worked
 * minutes, changing one entry's wage type or times and saving it, and finding an entry that
 * overlaps another. The setters change the model, ask the service to update it, and refresh the
 * view model only when that succeeds.
 */
using LeistungApp.Extentions;
using LeistungApp.Models;
using LeistungApp.Models.TimeRecording;
using LeistungApp.Views.RapportEdit.TimeRecordingEditor;

using System;
using System.Linq;

namespace LeistungApp.Controllers.TimeRecording
{
    public static class TimeRecordingServiceExtensions
    {
        /// <summary>
        /// Sums minutes of finished non-pause entries from the values of GetTimeOfDayWithoutSecond:
        /// entries of 60 and 45 minutes plus a pause give 105. Start.Value and End.Value throw if
        /// either is null.
        /// </summary>
        public static double GetEmployeeTimeSum(this ITimeRecordingService self, Rapport report, RapportDetailPersonal employee)
        {
            return self.GetFinishedEmployeeDetails(report, employee)
                       .Where(next => !next.IsPause())
                       .Sum(next => (next.End.Value.GetTimeOfDayWithoutSecond() - next.Start.Value.GetTimeOfDayWithoutSecond()).TotalMinutes);
        }

        public static bool SetNewWageType(this ITimeRecordingService self, TimeRecordingEditorItemViewModel item, Lohnart wageType)
        {
            if (wageType is null)
                throw new ArgumentNullException(nameof(wageType));

            item.Model.WageType = wageType.LSTA;
            item.Model.WageTypeTitle = wageType.LSTA_BEZ;
            item.Model.WageTypeGroup = wageType.GRUPPE;

            // If the update fails, the model keeps the new values but no change notification is
            // sent.
            var success = self.UpdateEmployeeDetail(item.Model);
            if (success) item.NotifyModelChanged();

            return success;
        }

        public static bool SetNewTimeFrom(this ITimeRecordingService self, TimeRecordingEditorItemViewModel item, TimeSpan newValue)
        {
            // Keeps the entry's date and replaces only its time; newValue's days and milliseconds
            // are dropped. Without a start, new DateTime(ticks) puts the time on the first day of
            // year one.
            if (item.Model.Start is DateTime current)
                item.Model.Start = new DateTime(current.Year, current.Month, current.Day, newValue.Hours, newValue.Minutes, newValue.Seconds);
            else
                item.Model.Start = new DateTime(newValue.Ticks);

            var success = self.UpdateEmployeeDetail(item.Model);
            if (success) item.NotifyModelChanged();

            return success;
        }

        public static bool SetNewTimeTo(this ITimeRecordingService self, TimeRecordingEditorItemViewModel item, TimeSpan newValue)
        {
            // The end takes its date from the old end, else from the start, else year one.
            if (item.Model.End is DateTime current)
                item.Model.End = new DateTime(current.Year, current.Month, current.Day, newValue.Hours, newValue.Minutes, newValue.Seconds);
            else if (item.Model.Start is DateTime start)
                item.Model.End = new DateTime(start.Year, start.Month, start.Day, newValue.Hours, newValue.Minutes, newValue.Seconds);
            else
                item.Model.End = new DateTime(newValue.Ticks);

            var success = self.UpdateEmployeeDetail(item.Model);
            if (success) item.NotifyModelChanged();

            return success;
        }

        public static TimeRecordingEmployeeDetailModel GetOverlappingEmployeeData(this ITimeRecordingService self, Rapport report)
        {
            foreach (var employee in report.Details.PersonalList)
            {
                var empDetailsFinished = self.GetFinishedEmployeeDetails(report, employee);
                // Starting j at i + 1 compares each pair once and never an entry with itself; the
                // first entry of the first overlapping pair is returned.
                for (int i = 0; i < empDetailsFinished.Count; i++)
                    for (int j = i + 1; j < empDetailsFinished.Count; j++)
                        if (empDetailsFinished[i].IsOverlapping(empDetailsFinished[j]))
                            return empDetailsFinished[i];

                // The employee's entries are then checked against foreign entries from the
                // service, returning the employee's own entry; null means no overlap for any
                // employee.
                foreach (var next in self.GetForeignEmployeeDetails(report, employee))
                    foreach (var finished in empDetailsFinished)
                        if (next.IsOverlapping(finished))
                            return finished;
            }

            return null;
        }
    }
}
