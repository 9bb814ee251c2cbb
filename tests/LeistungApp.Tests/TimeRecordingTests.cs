/*
 * Checks time recording on reports, partly by driving the screens through the shared Device and
 * partly by calling ITimeRecordingService directly inside _device.Do. It then reads the stored
 * TimeRecordingModel rows and the employee entries. UI tests open a new report on its Personal tab
 * with an employee through NewReportWithEmployee, while service tests use NewServiceReport, a
 * stored report on a fixed past day. Every test removes its reports and their time records in a
 * finally through Delete, because the database is shared with the other classes of the device
 * collection. Some tests move a recording's start back by writing ticks straight into the tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LeistungApp.Controllers;
using LeistungApp.Controllers.Database;
using LeistungApp.Controllers.TimeRecording;
using LeistungApp.Models;
using LeistungApp.Models.TimeRecording;
using Xunit;

namespace LeistungApp.Tests
{
    [Collection("device")]
    public class TimeRecordingTests
    {
        readonly Device _device;

        public TimeRecordingTests(Device device) => _device = device;

        static ITimeRecordingService Service => Device.Get<ITimeRecordingService>();

        /// <summary>
        /// Orders the rows by Id, so index 0 is the first period recorded for the report.
        /// </summary>
        static List<TimeRecordingModel> Records(Rapport report) =>
            Device.Get<IDatabaseService>().RunInContext(db => db.Table<TimeRecordingModel>().Where(r => r.ReportId == report.Id).OrderBy(r => r.Id).ToList());

        /// <summary>The screen's line numbered n.</summary>
        static string Line(string screen, int n) => screen.Split('\n').First(l => l.TrimStart().StartsWith(n + " "));

        /// <summary>
        /// The offset picks a neighbouring line, for example 1 for the field right below a label
        /// line.
        /// </summary>
        string Tap(string screen, string text, int offset = 0) => _device.Run("tap " + (Device.Number(screen, text) + offset));

        /// <summary>A new report (Rapporte, Neu, first project) on its Personal tab, with the employee.</summary>
        string NewReportWithEmployee(string employee) => OpenWithEmployee(Tap(_device.Screen(), "[tool] Neu"), "24001", employee);

        /// <summary>Taps the row (report or project), then the Personal tab, and adds the employee unless there.</summary>
        string OpenWithEmployee(string screen, string row, string employee)
        {
            screen = Tap(Tap(screen, row), "[tab] Personal");
            // Adds the employee only when missing, so opening a report that already lists them
            // adds no second row.
            if (!screen.Contains(employee))
            {
                screen = Tap(Tap(screen, "[tool] Neu"), employee);
                // Back closes the picker and shows the Personal tab again.
                screen = _device.Run("back");
            }

            return screen;
        }

        /// <summary>The reports and their time records go, so no other test meets them.</summary>
        void Delete(params Rapport[] reports)
        {
            _device.Do(() =>
            {
                foreach (var report in reports.Where(r => r != null))
                {
                    // Removes the time records first and then the report; null entries are
                    // skipped.
                    Service.DeleteAll(report);
                    AppManager.RapportManager.DeleteRapport(report);
                }
            });
        }

        [Fact]
        public void StartPauseStop_TotalFromRecordedTime()
        {
            _device.LoginBehindLicence();
            var screen = NewReportWithEmployee("Weber Luca");
            var report = _device.Do(() => AppManager.RapportManager.EditRapport);
            try
            {
                // The line under Lohnart opens the wage type list; choosing Überstunden shows it
                // as 110.
                screen = Tap(Tap(screen, "Lohnart", 1), "Überstunden");
                Assert.Contains("110 Überstunden", screen);

                // The clock shows the running period from its next tick on, a second at most.
                screen = _device.RunUntil("tap " + Device.Number(screen, "U+F144"), s => Regex.IsMatch(s, @"0 h 0 min \d+ s"));
                Assert.Matches(@"0 h 0 min \d+ s", screen);
                // The header shows the start of the single stored record as HH:mm after "Seit".
                Assert.Contains("Seit " + _device.Do(() => Records(report)).Single().Start.Value.ToString("HH:mm"), screen);

                // The recording began some minutes ago (set up in the stored recording and entries).
                var now = DateTime.Now;
                // Start is now cut to the minute and moved back by up to 90 minutes, never before
                // midnight: at 10:15:40 it becomes 08:45, at 00:40 it becomes 00:00.
                var start = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddMinutes(-Math.Min(90, now.Hour * 60 + now.Minute));
                _device.Do(() => Device.Get<IDatabaseService>().RunInContext(db =>
                {
                    // The recording and the employee entries both store Start as ticks, and both
                    // must move so they stay in step.
                    db.Execute("UPDATE TimeRecording_dev03 SET Start = ? WHERE ReportId = ?", start.Ticks, report.Id);
                    db.Execute("UPDATE TimeRecordingEmployeeDetail_dev03 SET Start = ? WHERE ReportId = ?", start.Ticks, report.Id);
                }));

                // Taps U+F28B and then U+F28D. Afterwards there are two records: a first period
                // with wage type 110, then a closed record of wage type group 5 that begins where
                // the first ended.
                screen = Tap(Tap(screen, "U+F28B"), "U+F28D");

                var records = _device.Do(() => Records(report));
                Assert.Equal(2, records.Count);
                Assert.Equal(110, records[0].WageType);
                Assert.Equal(5, records[1].WageTypeGroup);
                Assert.Equal(records[0].End, records[1].Start);
                Assert.NotNull(records[1].End);

                // The expected total uses the whole minutes of the first period only: start 08:45
                // and end 10:15 give 1.5 hours, shown as 1.50 on the line under the employee.
                var worked = new TimeSpan(records[0].End.Value.Hour, records[0].End.Value.Minute, 0) - new TimeSpan(start.Hour, start.Minute, 0);
                Assert.EndsWith("[tap] " + worked.TotalHours.ToString("F2"), Line(screen, Device.Number(screen, "Weber Luca") + 1).TrimEnd());
                // After the two taps the screen contains U+F144 again.
                Assert.Contains("U+F144", screen);
            }
            finally
            {
                // Back leaves the report before it is deleted.
                _device.Run("back");
                Delete(report);
            }
        }

        [Fact]
        public void EditEntries_OwnAndOtherReports()
        {
            _device.LoginBehindLicence();
            // A second report dated today holds an entry from 05:00 to 06:00 for INR 1002, so the
            // new report's entries can collide with it.
            var other = _device.Do(() =>
            {
                var item = new Rapport { DATUM = DateTime.Now, PRJDESCR = "Fremdrapport" };
                AppManager.RapportManager.AddRapport(item);
                var entry = Service.CreateNewEmployeeDetail(item, new RapportDetailPersonal { INR = 1002 });
                entry.Start = DateTime.Today.AddHours(5);
                entry.End = DateTime.Today.AddHours(6);
                Service.UpdateEmployeeDetail(entry);
                return item;
            });
            var screen = NewReportWithEmployee("Schmid Anna");
            var report = _device.Do(() => AppManager.RapportManager.EditRapport);
            try
            {
                // The line under the employee opens the time recording screen, which also lists
                // the other report's entry.
                screen = Tap(screen, "Schmid Anna", 1);
                Assert.Contains("== Zeiterfassung ==", screen);
                Assert.Contains("[row] 05:00 | 06:00", screen);

                // The open row (no end yet): from 05:30 to 07:00 overlaps the other report's entry.
                var to = Device.Number(screen, "Zeit wählen");
                // The start field is the line just above the Zeit wählen end field; each tap opens
                // a time prompt that is answered with HH:mm.
                _device.Run("tap " + (to - 1));
                _device.Run("answer 05:30");
                _device.Run("tap " + to);
                screen = _device.Run("answer 07:00");

                // From here on, positions are taken relative to the line showing 05:30: the end is
                // one line below it and the wage type two lines below.
                var from = Device.Number(screen, "[tap] 05:30");
                Assert.Contains("07:00", Line(screen, from + 1));
                // Tapping the line above the start gives the overlap warning, since 05:30 to 07:00
                // meets 05:00 to 06:00 between 05:30 and 06:00.
                Assert.Contains("Der Eintrag überschneidet sich mit einem Eintrag aus einem anderen Rapport.", _device.Run("tap " + (from - 1)));
                _device.Run("answer OK");

                screen = Tap(_device.Run("tap " + (from + 2)), "Überstunden");
                Assert.Contains("[tap] 110", Line(screen, from + 2));
                // Despite the warning, the entry is kept as editable with the chosen times and
                // wage type 110.
                var entry = _device.Do(() => Service.GetEditableEmployeeDetails(report, new RapportDetailPersonal { INR = 1002 }).First());
                Assert.Equal((DateTime.Today.AddHours(5.5), DateTime.Today.AddHours(7), 110), (entry.Start.Value, entry.End.Value, entry.WageType));

                // Holding the line two above the start and taking its action removes the entry
                // from the screen, and no finished entry remains.
                screen = Tap(_device.Run("hold " + (from - 2)), "[action]");
                Assert.DoesNotContain("05:30", screen);
                Assert.Empty(_device.Do(() => Service.GetFinishedEmployeeDetails(report, new RapportDetailPersonal { INR = 1002 })));

                // Schliessen returns to the Personal tab.
                Assert.Contains("== Personal ==", Tap(screen, "[tool] Schliessen"));
            }
            finally
            {
                _device.Run("back");
                // Removes both the new report and the other report, each with its records.
                Delete(report, other);
            }
        }

        [Fact]
        public void DeleteAll_AfterConfirming()
        {
            _device.LoginBehindLicence();
            var screen = Tap(NewReportWithEmployee("Weber Luca"), "Weber Luca", 1);
            var report = _device.Do(() => AppManager.RapportManager.EditRapport);
            try
            {
                // Uses the same time prompts as the test above: 06:00 to 07:00 on the open row.
                var to = Device.Number(screen, "Zeit wählen");
                _device.Run("tap " + (to - 1));
                _device.Run("answer 06:00");
                _device.Run("tap " + to);
                screen = _device.Run("answer 07:00");
                Assert.Contains("[tap] 06:00", screen);

                Assert.Contains("Wollen Sie wirklich alle Einträge löschen?", Tap(screen, "[tool] Alle löschen"));
                screen = _device.Run("answer Löschen");

                // Only the finished entry goes; the open one that followed it stays.
                Assert.DoesNotContain("[tap] 06:00", screen);
                Assert.Contains("[tap] 07:00", screen);
                Assert.Empty(_device.Do(() => Service.GetFinishedEmployeeDetails(report, new RapportDetailPersonal { INR = 1003 })));
                // Schliessen closes the time recording screen before back leaves the report.
                _device.Run("tap " + Device.Number(screen, "[tool] Schliessen"));
            }
            finally
            {
                _device.Run("back");
                Delete(report);
            }
        }

        [Fact]
        public void ReportBeforeTimeRecordingBegins_HasNoRecording()
        {
            _device.LoginBehindLicence();
            var report = _device.Do(() =>
            {
                // MEIERBAU records time from 2024-01-01 on (UseZeitenAfter).
                var item = new Rapport { DATUM = new DateTime(2023, 12, 29), PRJDESCR = "Rapport vor Zeiterfassung" };
                AppManager.RapportManager.AddRapport(item);
                return item;
            });
            try
            {
                // The report is found on the list by its description, and the employee is added
                // there.
                var screen = OpenWithEmployee(_device.LoginBehindLicence(), "Rapport vor Zeiterfassung", "Weber Luca");

                // Because the date lies before time recording begins, no U+F144 control shows, and
                // tapping the line under the employee keeps the Personal tab open.
                Assert.DoesNotContain("U+F144", screen);
                Assert.Contains("== Personal ==", Tap(screen, "Weber Luca", 1));
            }
            finally
            {
                _device.Run("back");
                Delete(report);
            }
        }

        /// <summary>A stored report of a past day (so no other report's entries meet it) with one employee.</summary>
        Rapport NewServiceReport()
        {
            _device.LoginBehindLicence();
            return _device.Do(() =>
            {
                var report = new Rapport { DATUM = new DateTime(2024, 3, 4), PRJDESCR = "Zeiterfassung Dienst" };
                AppManager.RapportManager.AddRapport(report);
                // Replaces the staff list after adding with one employee, INR 1001, whom the
                // service calls below use as PersonalList[0].
                report.Details.PersonalList.Clear();
                report.Details.PersonalList.Add(new RapportDetailPersonal { INR = 1001, SUCH_NAME = "Müller Peter" });
                return report;
            });
        }

        static Lohnart Normalarbeit() =>
            Device.Get<IDatabaseService>().RunInContext(db => db.Table<Lohnart>().First(l => l.LSTA == 100));

        [Fact]
        public void StartPauseStop_MeetAtOneMoment()
        {
            var report = NewServiceReport();
            try
            {
                _device.Do(() =>
                {
                    // Start, pause, start and stop run in direct succession.
                    Service.StartRecording(report, Normalarbeit());
                    Service.PauseRecording(report);
                    Service.StartRecording(report, Normalarbeit());
                    Service.StopRecording(report);
                });

                var records = _device.Do(() => Records(report));
                // The pause shows as a record with wage type 500 between two records of 100, each
                // beginning the moment the previous one ended.
                Assert.Equal(new[] { 100, 500, 100 }, records.Select(r => r.WageType));
                Assert.Equal(records[0].End, records[1].Start);
                Assert.Equal(records[1].End, records[2].Start);
                Assert.NotNull(records[2].End);
                var entries = _device.Do(() => Service.GetFinishedEmployeeDetails(report, report.Details.PersonalList[0]));
                // The finished employee entries match the records one for one in start and end.
                Assert.Equal(records.Select(r => (r.Start, r.End)), entries.Select(e => (e.Start, e.End)));
            }
            finally
            {
                Delete(report);
            }
        }

        [Fact]
        public void SecondStartWhileRunning_IsRefused()
        {
            var report = NewServiceReport();
            try
            {
                _device.Do(() => Service.StartRecording(report, Normalarbeit()));

                // The exception comes back through Do, and no second record is written.
                Assert.Throws<InvalidOperationException>(() => _device.Do(() => Service.StartRecording(report, Normalarbeit())));
                Assert.Single(_device.Do(() => Records(report)));
            }
            finally
            {
                Delete(report);
            }
        }

        [Fact]
        public void RecordingBegunYesterday_EndsAtItsDaysEnd()
        {
            var report = NewServiceReport();
            var yesterday = DateTime.Today.AddDays(-1);
            try
            {
                _device.Do(() =>
                {
                    Service.StartRecording(report, Normalarbeit());
                    Device.Get<IDatabaseService>().RunInContext(db =>
                    {
                        // Moves both start fields to 17:00 yesterday before stopping, in the same
                        // way as the total test above.
                        db.Execute("UPDATE TimeRecording_dev03 SET Start = ? WHERE ReportId = ?", yesterday.AddHours(17).Ticks, report.Id);
                        db.Execute("UPDATE TimeRecordingEmployeeDetail_dev03 SET Start = ? WHERE ReportId = ?", yesterday.AddHours(17).Ticks, report.Id);
                    });
                    Service.StopRecording(report);
                });

                // Stopping ends the recording at 23:59:59 of its own day instead of now, in the
                // record and in the employee entry alike.
                Assert.Equal(yesterday.AddHours(23).AddMinutes(59).AddSeconds(59), _device.Do(() => Records(report)).Single().End);
                Assert.Equal(yesterday.AddHours(23).AddMinutes(59).AddSeconds(59), _device.Do(() => Service.GetFinishedEmployeeDetails(report, report.Details.PersonalList[0])).Single().End);
            }
            finally
            {
                Delete(report);
            }
        }
    }
}
