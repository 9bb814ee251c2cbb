/*
 * Contract for the time recording of a Rapport: starting it with a Lohnart, pausing it, stopping
 * it, and deleting all of it. It also lists, creates, updates and deletes the per-employee detail
 * entries. Detail queries for one RapportDetailPersonal are split into editable, finished and
 * foreign entries, and the delete and update calls return a bool.
 */
namespace LeistungApp.Controllers.TimeRecording
{
    using LeistungApp.Models;
    using LeistungApp.Models.TimeRecording;
    using System.Collections.Generic;

    /// <summary>
    /// Time recordings of a report and the per-employee entries they create.
    /// </summary>
    public interface ITimeRecordingService
    {
        bool CanPause { get; }

        TimeRecordingModel GetActiveRecording(Rapport report);

        TimeRecordingModel StartRecording(Rapport report, Lohnart lohnart);

        TimeRecordingModel PauseRecording(Rapport report);

        void StopRecording(Rapport report);

        bool DeleteAll(Rapport report);

        IList<TimeRecordingEmployeeDetailModel> GetDetails(Rapport report);

        IList<TimeRecordingEmployeeDetailModel> GetEditableEmployeeDetails(Rapport report, RapportDetailPersonal employee);

        IList<TimeRecordingEmployeeDetailModel> GetFinishedEmployeeDetails(Rapport report, RapportDetailPersonal employee);

        IList<TimeRecordingEmployeeDetailModel> GetForeignEmployeeDetails(Rapport report, RapportDetailPersonal employee);

        bool DeleteFinishedEmployeeDetails(Rapport report, RapportDetailPersonal employee);

        bool DeleteAllEmployeeDetails(Rapport report, RapportDetailPersonal employee);

        bool DeleteEmployeeDetail(TimeRecordingEmployeeDetailModel item);

        bool UpdateEmployeeDetail(TimeRecordingEmployeeDetailModel item);

        TimeRecordingEmployeeDetailModel CreateNewEmployeeDetail(Rapport report, RapportDetailPersonal employee);
    }
}
