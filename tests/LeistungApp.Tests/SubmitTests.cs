/*
 * Drives the app through the shared Device with text commands such as tap, hold, pick, type,
 * answer and back, aimed at screen lines found by their text. Results are checked both on the
 * returned screen and in app state read inside _device.Do. The helpers build the usual starting
 * points: a new report on the first project, an employee on its staff tab, hours on a project
 * line, and list actions reached by holding the first row. The tests cover deleting a report with
 * its time records, submitting and the read-only submitted view, the refusals before a submit, the
 * daily overview sums, and database errors while the file is locked.
 */
using System;
using System.IO;
using System.Linq;
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Controllers.Database;
using LeistungApp.Controllers.TimeRecording;
using LeistungApp.Models;
using LeistungApp.Models.TimeRecording;
using LeistungApp.Views.MasterPage;
using SQLite;
using Xunit;

namespace LeistungApp.Tests
{
    [Collection("device")]
    public class SubmitTests
    {
        readonly Device _device;

        /// <summary>
        /// xUnit gives every class in the "device" collection the same Device instance and runs
        /// those classes one after another, so app state, settings and the database carry over from
        /// test to test.
        /// </summary>
        public SubmitTests(Device device) => _device = device;

        string Tap(string screen, string text) => _device.Run("tap " + Device.Number(screen, text));

        /// <summary>The number of the line holding the last text, below the lines holding the others in turn.</summary>
        static int Below(string screen, params string[] texts)
        {
            // Each skip keeps the matching line itself, so the next text may sit on that same
            // line. The last text is then looked up only from there down, which picks, for
            // example, the entry under one employee's project line rather than an earlier entry.
            var lines = screen.Split('\n').AsEnumerable();
            foreach (var text in texts.SkipLast(1))
                lines = lines.SkipWhile(l => !l.Contains(text));
            return Device.Number(string.Join("\n", lines), texts.Last());
        }

        /// <summary>
        /// Returns the line right after the first one holding the text; ElementAt throws if the
        /// text is missing or sits on the last line.
        /// </summary>
        static string LineBelow(string screen, string text) => screen.Split('\n').SkipWhile(l => !l.Contains(text)).ElementAt(1);

        /// <summary>A new report on the first project, dated back if asked; the project tab shows.</summary>
        Rapport NewReport(int daysBack = 0)
        {
            // Starts from the list behind login, then taps the Neu tool and then the first row,
            // which is the first project.
            var screen = Tap(Tap(_device.LoginBehindLicence(), "[tool] Neu"), "[row]");
            if (daysBack > 0)
                _device.Run($"pick {Device.Number(screen, "[date]")} {DateTime.Today.AddDays(-daysBack):yyyy-MM-dd}");
            // Reads the report under edit, which is the new one, inside Do like all other app
            // state here.
            return _device.Do(() => AppManager.RapportManager.EditRapport);
        }

        /// <summary>Adds an employee on the staff tab; returns the screen.</summary>
        string AddEmployee(string name) =>
            _device.Run("tap " + Device.Number(Tap(Tap(_device.Screen(), "[tab] Personal"), "[tool] Neu"), name), "back");

        /// <summary>Holds the list's first row (the newest report) and taps its action.</summary>
        string Hold(string action) => Tap(_device.Run("hold " + Device.Number(_device.Screen(), "[row]")), "[action] " + action);

        /// <summary>Back to the list, where the new report is the first row, then Hold.</summary>
        string Action(string action)
        {
            _device.Run("back");
            return Hold(action);
        }

        void TimeRecordingOn() => _device.Do(() =>
        {
            // Tests that need time records call this first; nothing in this class resets the two
            // settings afterwards.
            Device.Get<ISettingsAdapter>().IsTimeReporingAvailable = true;
            Device.Get<ISettingsAdapter>().TimeReporingAvailableAfter = null;
        });

        /// <summary>A report dated back with Weber Luca's hours on Mauerwerk; the staff tab shows.</summary>
        string ReportWithHours(int daysBack, string hours)
        {
            NewReport(daysBack);
            // On the project tab the Neu tool lists Mauerwerk; back closes the list so the project
            // line sits on the report.
            _device.Run("tap " + Device.Number(Tap(_device.Screen(), "[tool] Neu"), "Mauerwerk"), "back");
            // The hours go into the first entry below both the employee line and the Mauerwerk
            // line, typed as given, for example 3.5.
            return _device.Run($"type {Below(AddEmployee("Weber Luca"), "Weber Luca", "Mauerwerk", "[entry]")} {hours}");
        }

        /// <summary>
        /// Runs the read through the app's database service, so it uses the app's own connection.
        /// </summary>
        static T Db<T>(Func<SQLiteConnection, T> read) => Device.Get<IDatabaseService>().RunInContext(read);

        [Fact]
        public void DeleteReportAfterConfirmingDeletesItsTimeRecords()
        {
            // With time recording on, tapping the employee's U+F144 control gives a recording that
            // the service reports as active.
            TimeRecordingOn();
            var report = NewReport();
            Tap(AddEmployee("Weber Luca"), "U+F144");
            Assert.NotNull(_device.Do(() => Device.Get<ITimeRecordingService>().GetActiveRecording(report)));

            // The first Action goes back to the list. Cancelling the question keeps the report
            // stored and leaves the list showing, so the second try only needs Hold.
            Assert.Contains("Wollen Sie diesen Rapport wirklich löschen?", Action("Löschen"));
            _device.Run("answer Abbrechen");
            Assert.True(_device.Do(() => Db(s => s.Find<Rapport>(report.Id)) != null));

            // Confirming removes the report together with its time records and employee detail
            // rows, and no further dialog follows.
            Assert.Contains("Rapport löschen?", Hold("Löschen"));
            Assert.DoesNotContain("-- dialog --", _device.Run("answer OK"));
            _device.Do(() =>
            {
                Assert.Null(Db(s => s.Find<Rapport>(report.Id)));
                Assert.Equal(0, Db(s => s.Table<TimeRecordingModel>().Count(t => t.ReportId == report.Id)));
                Assert.Equal(0, Db(s => s.Table<TimeRecordingEmployeeDetailModel>().Count(t => t.ReportId == report.Id)));
            });
        }

        [Fact]
        public void SubmitSendsReportAndMovesItToSubmittedListReadOnly()
        {
            var report = NewReport();
            // TextWriter.Synchronized serialises writes coming from several threads into the
            // capture; the finally restores the real output even if the submit fails.
            var stdout = Console.Out;
            var received = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(received));
            try
            {
                Action("Abgeben");
                // The wait runs before the original output is restored, so text written during it
                // is captured too.
                _device.RunUntil("wait 0.1");
            }
            finally
            {
                Console.SetOut(stdout);
            }

            // The captured line names this report's Id, so it proves this very report was taken
            // over.
            Assert.Contains($"Rapport {report.Id} übernommen (MEIERBAU)", received.ToString());
            Assert.True(_device.Do(() => Db(s => s.Find<Rapport>(report.Id)).ABGEGEBEN));
            // The submitted list shows the report as order number, project description and date in
            // dd.MM.yyyy.
            var screen = Tap(Tap(_device.Screen(), "[menu]"), "[row] Abgegebene Rapporte");
            screen = Tap(screen, $"{report.AUFTR_NR} | {report.PRJDESCR} | {report.DATUM:dd.MM.yyyy}");
            Assert.Equal(report.Id, _device.Do(() => AppManager.RapportManager.EditRapport.Id));
            // Read-only is checked in two ways: the date line is disabled and the Neu tool is
            // missing.
            Assert.Contains("(disabled)", screen.Split('\n').First(l => l.Contains("[date]")));
            Assert.DoesNotContain("[tool] Neu", screen);
            _device.Run("back");
        }

        [Fact]
        public void SubmitRefusedOnOverlapRunningRecordingOrOldDate()
        {
            TimeRecordingOn();
            // Dated one day back, so that setting AllowReporingDaysBack to 0 later makes the date
            // too old.
            var report = NewReport(daysBack: 1);
            AddEmployee("Müller Peter");
            var times = Device.Get<ITimeRecordingService>();
            var settings = Device.Get<ISettingsAdapter>();
            // Keeps the current days-back limit so the finally can restore it for the other tests.
            var daysBack = _device.Do(() => settings.AllowReporingDaysBack);
            try
            {
                _device.Do(() =>
                {
                    // Creates two entries for the first staff member, 08:00–10:00 and 09:00–11:00
                    // on the report date, which overlap from 09:00 to 10:00.
                    foreach (var hour in new[] { 8, 9 })
                    {
                        var entry = times.CreateNewEmployeeDetail(report, report.Details.PersonalList[0]);
                        entry.Start = report.DATUM.Date.AddHours(hour);
                        entry.End = entry.Start.Value.AddHours(2);
                        times.UpdateEmployeeDetail(entry);
                    }
                });
                // Each step removes the previous cause before the next submit, so every refusal is
                // reached on its own: first the overlap, then the running recording, then the
                // date.
                Assert.Contains("überschneidet sich", Action("Abgeben"));
                _device.Run("answer OK");

                _device.Do(() => times.DeleteAll(report));
                // Leaves a recording running with the first wage type of Arbeitsrapporte.
                _device.Do(() => times.StartRecording(report, AppManager.MasterDataManager.GetMasterDataLohnarten(RapportsNormalType.Arbeitsrapporte).First()));
                Assert.Contains("solange eine Zeiterfassung läuft", Hold("Abgeben"));
                _device.Run("answer OK");

                // Once the recording is stopped and zero days back are allowed, only the report's
                // date from yesterday blocks the submit.
                _device.Do(() => { times.StopRecording(report); settings.AllowReporingDaysBack = 0; });
                Assert.Contains("Das Rapportdatum liegt zu weit zurück", Hold("Abgeben"));
                _device.Run("answer OK");
                // After three refusals the report is still not submitted.
                Assert.False(_device.Do(() => Db(s => s.Find<Rapport>(report.Id)).ABGEGEBEN));
            }
            finally
            {
                // Runs even when an assertion fails, clearing the records and restoring the limit
                // that the shared device keeps for later tests.
                _device.Do(() => { times.DeleteAll(report); settings.AllowReporingDaysBack = daysBack; });
            }
        }

        [Fact]
        public void DailyOverviewSumsStaffRowsPerDateOptionallyWithoutSubmitted()
        {
            // Builds the first report, two days back: 3.5 hours on the project line plus 2 hours
            // of Ferien on the Spesen/Absenzen tab.
            ReportWithHours(2, "3.5");
            var screen = Tap(Tap(_device.Screen(), "[tab] Spesen/Absenzen"), "[tool] Neu");
            screen = _device.Run("tap " + Device.Number(screen, "Ferien"), "back");
            _device.Run($"type {Below(screen, "Weber Luca", "Ferien", "[entry]")} 2", "back");
            // A second report on the same day with 1.5 hours is submitted, so that day has one
            // open report and one submitted report.
            ReportWithHours(2, "1.5");
            Action("Abgeben");

            // The overview for that date and employee sums both reports' project rows, 3.5 + 1.5 =
            // 5.00. Ferien shows 2.00 on its own row and does not count toward the productive
            // total.
            screen = Tap(Tap(_device.RunUntil("wait 0.1"), "[menu]"), "[row] Tagesübersicht");
            screen = Tap(_device.Run($"pick {Device.Number(screen, "[date]")} {DateTime.Today.AddDays(-2):yyyy-MM-dd}"), "Weber Luca");
            Assert.Contains("[row] 110 | 24001 | Neubau MFH Sonnenhalde, Zürich | h | 5.00", screen);
            Assert.Contains("[row] 200 | Ferien | h | 2.00", screen);
            Assert.EndsWith(" 5.00", LineBelow(screen, "Total produktive Stunden"));

            // Toggling the switch leaves out submitted reports, so only the open report's 3.50
            // remains, both in the row and in the total.
            screen = Tap(_device.Run("toggle " + Device.Number(screen, "[switch]")), "Weber Luca");
            Assert.Contains("[row] 110 | 24001 | Neubau MFH Sonnenhalde, Zürich | h | 3.50", screen);
            Assert.EndsWith(" 3.50", LineBelow(screen, "Total produktive Stunden"));
        }

        [Fact]
        public void DatabaseErrorsShowOneToastAtATimeOnlyInFront()
        {
            _device.LoginBehindLicence();
            // A second connection on the app's database file takes an exclusive lock, so every
            // read the app makes fails with "database is locked" until the rollback.
            using var blocker = new SQLiteConnection(Device.Get<IAppStorageAdapter>().GetAppDataPath("LeistungApp.db3"));
            blocker.Execute("BEGIN EXCLUSIVE");
            string screen;
            try
            {
                screen = Tap(Tap(_device.Screen(), "[menu]"), "[row] Abgegebene Rapporte");
                // Two loads fail, yet the screen holds only one error line, so a showing toast is
                // not stacked with another.
                Assert.Contains("Fehler\nDatenbankfehler: database is locked", Tap(Tap(screen, "[menu]"), "[row] Rapporte"));
                Assert.Single(_device.Screen().Split('\n'), l => l.Contains("Datenbankfehler"));

                _device.Run("answer OK");
                _device.Do(() => Device.Get<ISettingsAdapter>().LastCredentialsCheckUtc = DateTime.UtcNow);
                _device.Run("home");
                // While the app is in the background, a failing load returns null; the check after
                // open shows it also leaves no dialog behind.
                Assert.Null(_device.Do(() => AppManager.RapportManager.GetRapports(Views.MasterPage.RapportsType.Offene)));
            }
            finally
            {
                // The lock is released before open so that loads on return succeed; the using
                // declaration disposes the connection at the method's end.
                blocker.Execute("ROLLBACK");
                screen = _device.Run("open");
            }

            Assert.DoesNotContain("-- dialog --", screen);
        }
    }
}
