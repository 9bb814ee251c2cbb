/*
 * Records working time for a report as a header TimeRecordingModel row per wage-type segment plus
 * one TimeRecordingEmployeeDetailModel row per employee on the report. Starting, pausing and
 * stopping follow one pattern: take one DateTime.Now value, close the open header and its detail
 * rows at that moment, then open new rows starting at the same moment, so segments join without
 * gaps. Every read and write is a separate RunInContext call on the injected database service,
 * labelled with the calling member's name. The remaining queries read or delete detail rows
 * filtered by report Id, employee INR and whether Start and End are both set.
 */
namespace LeistungApp.Controllers.TimeRecording
{
    using LeistungApp.Controllers.Database;
    using LeistungApp.Models;
    using LeistungApp.Models.TimeRecording;
    using LeistungApp.Views.RapportEdit.TimeRecordingEditor;
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Implements time recording operations.
    /// </summary>
    public class TimeRecordingService : ITimeRecordingService
    {
        #region Private Fields

        /// <summary>
        /// Used for every database access; each operation passes a lambda over the SQLiteConnection
        /// to RunInContext together with a name.
        /// </summary>
        private readonly IDatabaseService _databaseService;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeRecordingService"/> class.
        /// </summary>
        /// <param name="databaseService">Database Service instance.</param>
        public TimeRecordingService(IDatabaseService databaseService)
        {
            this._databaseService = databaseService;
        }

        #endregion Constructors

        #region Interface Property Implementation 'ITimeRecordingService'

        /// <summary>
        /// True when GetWageTypePause finds a wage type, the same lookup PauseRecording needs
        /// before it can succeed.
        /// </summary>
        public bool CanPause => this._databaseService.RunInContext(sqlite => GetWageTypePause(sqlite) != null, nameof(this.CanPause));

        #endregion Interface Property Implementation 'ITimeRecordingService'

        #region Interface Method Implementation 'ITimeRecordingService'

        public TimeRecordingModel GetActiveRecording(Rapport report)
        {
            if (report is null)
                throw new ArgumentNullException(nameof(report));

            // Takes the first header row of the report whose End is null, or null if there is
            // none; unlike GetExistingActiveRecording it does not require Start to be set.
            return this._databaseService.RunInContext(sqlite => sqlite.Table<TimeRecordingModel>().Where(next => next.ReportId == report.Id && next.End == null).FirstOrDefault(), nameof(this.GetActiveRecording));
        }

        public TimeRecordingModel StartRecording(Rapport report, Lohnart lohnart)
        {
            if (report is null)
                throw new ArgumentNullException(nameof(report));

            if (lohnart is null)
                throw new ArgumentNullException(nameof(lohnart));

            // One timestamp serves both the stop and the start, so the previous segment's End
            // equals the new segment's Start.
            var milestone = DateTime.Now;
            var existingTimeRecording = this.GetExistingActiveRecording(report);
            if (!(existingTimeRecording is null))
            {
                // Only a running pause may be replaced by a new segment; any other open recording
                // makes the call throw, so callers must stop it first.
                if (!existingTimeRecording.IsPause())
                    throw new InvalidOperationException($"There is an active time recording for report ID = {report.Id}");

                this.StopExistingRecording(existingTimeRecording, milestone);
            }

            // Reached directly when nothing is open, or after the pause has been closed at the
            // same milestone.
            return this.StartNewRecording(report, lohnart, milestone);
        }

        public TimeRecordingModel PauseRecording(Rapport report)
        {
            if (report is null)
                throw new ArgumentNullException(nameof(report));

            var milestone = DateTime.Now;
            var existingTimeRecording = this.GetExistingActiveRecording(report);
            if (existingTimeRecording is null)
                throw new InvalidOperationException($"There is not existing time recording for report ID = {report.Id}");

            // The pause wage type is looked up before anything is stopped, so a missing one throws
            // while the open recording stays unchanged.
            var lohnart = this._databaseService.RunInContext(GetWageTypePause, nameof(this.PauseRecording));
            if (lohnart is null)
                throw new InvalidOperationException($"Pause activity has not been found");

            // A running pause is not checked for, so pausing during a pause closes it and opens
            // another pause segment at the same time.
            this.StopExistingRecording(existingTimeRecording, milestone);
            return this.StartNewRecording(report, lohnart, milestone);
        }

        public void StopRecording(Rapport report)
        {
            var milestone = DateTime.Now;
            var existingTimeRecordingModel = this.GetExistingActiveRecording(report);
            if (existingTimeRecordingModel is null)
                throw new InvalidOperationException($"There is not existing time recording for report ID = {report.Id}");

            // No new segment follows, so afterwards the report has no open recording.
            this.StopExistingRecording(existingTimeRecordingModel, milestone);
        }

        public bool DeleteAll(Rapport report)
        {
            return this._databaseService.RunInContext(sqlite =>
            {
                // Detail rows are removed before headers; the result is true when either table
                // lost at least one row.
                var deletedEmployeeModels = sqlite.Table<TimeRecordingEmployeeDetailModel>().Delete(next => next.ReportId == report.Id);
                var deletedTimeRecordingModels = sqlite.Table<TimeRecordingModel>().Delete(next => next.ReportId == report.Id);
                return deletedEmployeeModels > 0 || deletedTimeRecordingModels > 0;
            }, nameof(this.DeleteAll));
        }

        public IList<TimeRecordingEmployeeDetailModel> GetDetails(Rapport report)
        {
            // Only finished rows (Start and End both set) of every employee on the report, oldest
            // Start first.
            return this._databaseService.RunInContext(sqlite => sqlite.Table<TimeRecordingEmployeeDetailModel>().Where(next => next.ReportId == report.Id && next.Start != null && next.End != null).OrderBy(next => next.Start).ToList(), nameof(this.GetDetails));
        }

        public IList<TimeRecordingEmployeeDetailModel> GetEditableEmployeeDetails(Rapport report, RapportDetailPersonal employee)
        {
            // The INR is copied into a local so the query predicate refers to a plain captured
            // value instead of the employee object.
            var employeeInr = employee.INR;
            // Keeps manually created rows (TimeRecordingId null, as made by
            // CreateNewEmployeeDetail) whatever their Start and End, and recorded rows only once
            // finished, so rows of a still-running recording are left out.
            return this._databaseService.RunInContext(sqlite => sqlite.Table<TimeRecordingEmployeeDetailModel>().Where(next => next.ReportId == report.Id && next.EmployeeInr == employeeInr).Where(next => next.TimeRecordingId == default(int?) || next.Start != null && next.End != null).OrderBy(next => next.Start).ToList(), nameof(this.GetEditableEmployeeDetails));
        }

        public IList<TimeRecordingEmployeeDetailModel> GetFinishedEmployeeDetails(Rapport report, RapportDetailPersonal employee)
        {
            var employeeInr = employee.INR;
            // Unlike GetEditableEmployeeDetails, a manual row that has no End yet is excluded
            // here.
            return this._databaseService.RunInContext(sqlite => sqlite.Table<TimeRecordingEmployeeDetailModel>().Where(next => next.ReportId == report.Id && next.Start != null && next.End != null && next.EmployeeInr == employeeInr).OrderBy(next => next.Start).ToList(), nameof(this.GetFinishedEmployeeDetails));
        }

        public IList<TimeRecordingEmployeeDetailModel> GetForeignEmployeeDetails(Rapport report, RapportDetailPersonal employee)
        {
            // Gathers the employee's finished rows from the same user's other reports dated the
            // same calendar day.
            var rvalue = new List<TimeRecordingEmployeeDetailModel>();
            foreach (var foreignReport in this._databaseService.RunInContext(sqlite =>
            {
                var reportDate = report.DATUM.Date;
                var reportUserId = report.UserId;
                // The first ToList loads all of the user's other reports; the day comparison on
                // DATUM.Date then runs in memory.
                return sqlite.Table<Rapport>().Where(next => next.UserId == reportUserId && next.Id != report.Id).ToList().Where(next => next.DATUM.Date == reportDate).ToList();
            }, nameof(this.GetForeignEmployeeDetails)))
            {
                foreignReport.DetailsFromJSON();
                var employeeInr = employee.INR;
                // One query per other report; the combined list is not sorted by Start.
                var foreignDetails = this._databaseService.RunInContext(sqlite => sqlite.Table<TimeRecordingEmployeeDetailModel>().Where(next => next.ReportId == foreignReport.Id && next.Start != null && next.End != null && next.EmployeeInr == employeeInr).ToList(), nameof(this.GetForeignEmployeeDetails));
                rvalue.AddRange(foreignDetails);
            }

            return rvalue;
        }

        public bool DeleteFinishedEmployeeDetails(Rapport report, RapportDetailPersonal employee)
        {
            var employeeInr = employee.INR;
            // Removes only finished rows; open recorded rows and manual rows without End remain.
            var result = this._databaseService.RunInContext(sqlite => sqlite.Table<TimeRecordingEmployeeDetailModel>().Delete(next => next.ReportId == report.Id && next.Start != null && next.End != null && next.EmployeeInr == employeeInr), nameof(this.DeleteFinishedEmployeeDetails));
            return result > 0;
        }

        public bool DeleteAllEmployeeDetails(Rapport report, RapportDetailPersonal employee)
        {
            // Null arguments return false instead of throwing, unlike StartRecording and
            // PauseRecording.
            if (report is null || employee is null)
                return false;

            var employeeInr = employee.INR;
            var result = this._databaseService.RunInContext(sqlite => sqlite.Table<TimeRecordingEmployeeDetailModel>().Delete(next => next.ReportId == report.Id && next.EmployeeInr == employeeInr), nameof(this.DeleteAllEmployeeDetails));
            return result > 0;
        }

        public bool DeleteEmployeeDetail(TimeRecordingEmployeeDetailModel item)
        {
            // True only when exactly one row matched the item's primary key and was deleted.
            return this._databaseService.RunInContext(sqlite => sqlite.Delete(item) == 1, nameof(this.DeleteEmployeeDetail));
        }

        public bool UpdateEmployeeDetail(TimeRecordingEmployeeDetailModel item)
        {
            // True only when exactly one row was updated through the item's primary key.
            return this._databaseService.RunInContext(sqlite => sqlite.Update(item) == 1, nameof(this.UpdateEmployeeDetail));
        }

        public TimeRecordingEmployeeDetailModel CreateNewEmployeeDetail(Rapport report, RapportDetailPersonal employee)
        {
            // Default wage type is the first Lohnart with GRUPPE 1, with IsFavorit ordered
            // descending so favourites come first; with none, the row gets WageType.Undefined and
            // group 0.
            var wageType = this._databaseService.RunInContext(sqlite => sqlite.Table<Lohnart>().Where(next => next.GRUPPE == 1).OrderByDescending(next => next.IsFavorit).FirstOrDefault(), nameof(this.CreateNewEmployeeDetail));
            var employeeInr = employee.INR;
            // The employee's most recent finished row by highest Id decides the new Start, so
            // manual rows chain on: if it ended at 10:30 the new row starts at 10:30; with no such
            // row it starts now.
            var lastSaved = this._databaseService.RunInContext(sqlite => sqlite.Table<TimeRecordingEmployeeDetailModel>().Where(next => next.ReportId == report.Id && next.EmployeeInr == employeeInr && next.End != null).OrderByDescending(next => next.Id).FirstOrDefault(), nameof(this.CreateNewEmployeeDetail));

            return this._databaseService.RunInContext(sqlite =>
            {
                // A null TimeRecordingId marks the row as manual, which keeps it in
                // GetEditableEmployeeDetails while End is still null.
                var item = new TimeRecordingEmployeeDetailModel()
                {
                    ReportId = report.Id,
                    TimeRecordingId = default(int?),
                    WageType = wageType?.LSTA ?? WageType.Undefined,
                    WageTypeTitle = wageType?.LSTA_BEZ,
                    WageTypeGroup = wageType?.GRUPPE ?? 0,
                    EmployeeInr = employeeInr,
                    Start = lastSaved?.End != null ? lastSaved.End : DateTime.Now,
                    End = default(DateTime?),
                };

                sqlite.Insert(item);
                return item;
            }, nameof(this.CreateNewEmployeeDetail));
        }

        #endregion Interface Method Implementation 'ITimeRecordingService'

        #region Private Methods

        private static Lohnart GetWageTypePause(SQLiteConnection sqlite)
        {
            // No ordering is applied, so with several GRUPPE 5 rows the one returned depends on
            // table order.
            return sqlite.Table<Lohnart>().Where(next => next.GRUPPE == 5).FirstOrDefault();
        }

        private TimeRecordingModel StartNewRecording(Rapport report, Lohnart wageType, DateTime milestone)
        {
            wageType.IsPauseWageType();

            var rvalue = new TimeRecordingModel()
            {
                ReportId = report.Id,
                WageType = wageType.LSTA,
                WageTypeTitle = wageType.LSTA_BEZ,
                WageTypeGroup = wageType.GRUPPE,
                Start = milestone,
                End = default,
            };

            // Detail rows read rvalue.Id after this insert, so the header must be inserted before
            // they are built.
            this._databaseService.RunInContext(sqlite => sqlite.Insert(rvalue), nameof(this.StartNewRecording));

            // One open detail row per employee in Details.PersonalList, all starting at the
            // milestone; when Details is null the result is null and no detail rows are written.
            var details = report?
                .Details?
                .PersonalList
                .Select(next => new TimeRecordingEmployeeDetailModel()
                {
                    ReportId = report?.Id ?? default,
                    TimeRecordingId = rvalue.Id,
                    WageType = wageType?.LSTA ?? default,
                    WageTypeTitle = wageType?.LSTA_BEZ,
                    WageTypeGroup = wageType?.GRUPPE ?? default,
                    EmployeeInr = next.INR,
                    Start = milestone,
                    End = default,
                })
                .ToList();

            if (!(details is null))
            {
                // The true argument makes SQLite-net insert all detail rows inside one
                // transaction.
                this._databaseService.RunInContext(sqlite => sqlite.InsertAll(details, true), nameof(this.StartNewRecording));
            }

            return rvalue;
        }

        private void StopExistingRecording(TimeRecordingModel timeRecording, DateTime milestone)
        {
            if (timeRecording.Start is null)
                throw new InvalidOperationException("It is not possible to stop time recording instance with missing 'Start' property");

            // A segment never crosses midnight: started at 22:00 and stopped at 01:30 the next
            // day, it ends at 23:59:59 on the start day; started at 08:00 and stopped at 12:00 the
            // same day, it ends at 12:00.
            var end = timeRecording.Start.Value.Date < milestone.Date ? new DateTime(timeRecording.Start.Value.Year, timeRecording.Start.Value.Month, timeRecording.Start.Value.Day, 23, 59, 59) : milestone;
            // Only detail rows linked by TimeRecordingId are closed, that is the ones
            // StartNewRecording created for this header; manual rows are untouched.
            var details = this._databaseService.RunInContext(sqlite => sqlite.Table<TimeRecordingEmployeeDetailModel>().Where(next => next.TimeRecordingId == timeRecording.Id).ToList(), nameof(this.StopExistingRecording));

            foreach (var detail in details)
            {
                detail.End = end;
            }

            // Detail rows are closed before the header, each in its own RunInContext call, with
            // the true argument running the batch update in one transaction.
            this._databaseService.RunInContext(sqlite => sqlite.UpdateAll(details, true), nameof(StopExistingRecording));
            this._databaseService.RunInContext(sqlite =>
            {
                // The header gets the same clamped end as its detail rows, so both tables agree on
                // when the segment stopped.
                timeRecording.End = end;
                sqlite.Update(timeRecording);
            }, nameof(this.StopExistingRecording));
        }

        private TimeRecordingModel GetExistingActiveRecording(Rapport report)
        {
            return this._databaseService.RunInContext(sqlite =>
            {
                // Requires Start to be set and takes the last matching row in table order, which
                // may differ from the row GetActiveRecording returns when several are open.
                return sqlite.Table<TimeRecordingModel>().Where(next => next.ReportId == report.Id && next.Start != null && next.End == null).LastOrDefault();
            }, nameof(this.GetExistingActiveRecording));
        }

        #endregion Private Methods
    }
}
