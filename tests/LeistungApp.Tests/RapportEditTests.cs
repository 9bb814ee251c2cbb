/*
 * Drives the creation of a report and its four tabs (project, staff, absences, material) through
 * the shared Device fixture, and reads each report back from SQLite with Stored to compare the
 * details the app saved. With gives each test a known start: a login, exactly the favourites it
 * names, time recording off if asked, and the ids of the reports that exist already; afterwards it
 * puts the favourites and the setting back and deletes every report made in between. Line and At
 * find element numbers through a chain of texts, because a text such as "[entry]" shows once per
 * row. Some tests work through RapportManager and MessagingCenter directly instead of the screen.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Messages;
using LeistungApp.Models;
using LeistungApp.Views.MasterPage;
using Newtonsoft.Json;
using QuareVio.Lib;
using Xamarin.Forms;
using Xunit;

namespace LeistungApp.Tests
{
    /// <summary>Creating a report and editing its four tabs, and the RapportManager rules they rest on.</summary>
    [Collection("device")]
    public class RapportEditTests
    {
        readonly Device _device;

        public RapportEditTests(Device device) => _device = device;

        /// <summary>The screen line with the last text, each text looked for below the line of the one before.</summary>
        static string Line(string screen, params string[] texts)
        {
            // Each text is looked for from the line after the previous match on, so Line(screen,
            // "Müller Peter", "Mauerwerk", "[entry]") gives the first "[entry]" line below the
            // "Mauerwerk" line that follows Müller Peter's line.
            var lines = screen.Split('\n');
            var i = -1;
            foreach (var text in texts)
            {
                i = Array.FindIndex(lines, i + 1, l => l.Contains(text));
            }

            return lines[i];
        }

        /// <summary>
        /// The element number is the first word of the trimmed line: a line "12 [entry] 3.5" gives
        /// 12.
        /// </summary>
        static int At(string screen, params string[] texts) => int.Parse(Line(screen, texts).Trim().Split(' ')[0]);

        string Tap(string screen, params string[] at) => _device.Run("tap " + At(screen, at));

        string Type(string screen, string text, params string[] at) => _device.Run($"type {At(screen, at)} {text}");

        /// <summary>
        /// The same prefixes as the favourite list in MasterDataTests; any other item type gives
        /// null, which matches no key.
        /// </summary>
        static string Key(MasterDataItem item) => item switch
        {
            Vorgang v => "V" + v.NK_CODE,
            Personal p => "P" + p.INR,
            Lohnart l => "L" + l.LSTA,
            Material m => "M" + m.TEXT,
            _ => null,
        };

        /// <summary>
        /// Makes exactly these master-data rows favourites (V+NK_CODE, P+INR, L+LSTA, M+TEXT), stored as the
        /// context action "Favorit" stores them; returns the favourites there were before.
        /// </summary>
        string[] Favourites(params string[] keys) => _device.Do(() =>
        {
            var m = AppManager.MasterDataManager;
            // Pairs each row with the Update call that stores its type, so the loop below can set
            // and store any row the same way.
            var rows = m.GetMasterDataVorgaenge().Select(x => ((MasterDataItem)x, (Action)(() => m.UpdateVorgang(x))))
                .Concat(m.GetMasterDataPersonal().Select(x => ((MasterDataItem)x, (Action)(() => m.UpdatePersonal(x)))))
                .Concat(m.GetMasterDataLohnarten(false).Concat(m.GetMasterDataLohnarten(true)).Select(x => ((MasterDataItem)x, (Action)(() => m.UpdateLohnart(x)))))
                .Concat(m.GetMasterDataMaterial().Select(x => ((MasterDataItem)x, (Action)(() => m.UpdateMaterial(x)))))
                .ToList();
            // Recorded before any flag changes, so the caller can pass it back to restore.
            var before = rows.Where(r => r.Item1.IsFavorit).Select(r => Key(r.Item1)).ToArray();
            foreach (var (item, store) in rows)
            {
                // Every row is written, not only the changed ones, so exactly the given keys end
                // up as favourites.
                item.IsFavorit = keys.Contains(Key(item));
                store();
            }

            return before;
        });

        /// <summary>
        /// Runs a test on a fresh main menu with these favourites (and time recording off if asked), then puts
        /// the favourites and time recording back and deletes the reports made.
        /// </summary>
        void With(string[] favourites, Action test, bool timeRecording = true)
        {
            _device.LoginBehindLicence();
            var before = Favourites(favourites);
            var settings = Device.Get<ISettingsAdapter>();
            var timeRecordingBefore = _device.Do(() => settings.IsTimeReporingAvailable);
            // &= can only turn the setting off: with timeRecording true it keeps whatever value it
            // had.
            _device.Do(() => settings.IsTimeReporingAvailable &= timeRecording);
            // The ids of all reports listed under RapportsType.Undefined before the test; in
            // finally, only reports not among them are deleted.
            var known = _device.Do(() => AppManager.RapportManager.GetRapports(RapportsType.Undefined).Select(r => r.Id).ToList());
            try
            {
                test();
            }
            finally
            {
                // Calling Favourites with the earlier list makes exactly those favourites again.
                Favourites(before);
                _device.Do(() =>
                {
                    settings.IsTimeReporingAvailable = timeRecordingBefore;
                    foreach (var rapport in AppManager.RapportManager.GetRapports(RapportsType.Undefined).Where(r => !known.Contains(r.Id)))
                    {
                        AppManager.RapportManager.DeleteRapport(rapport);
                    }
                });
            }
        }

        /// <summary>Tool "Neu" in the open reports, then the project from the list that opens first; returns the new report's Id.</summary>
        int NewReport(string project = "24001")
        {
            // The project row creates the report and opens it for editing, which is where its Id
            // is read.
            var screen = Tap(_device.Screen(), "[tool] Neu");
            Assert.Contains("== Projekte ==", screen);
            Tap(screen, "[row] " + project);
            return _device.Do(() => AppManager.RapportManager.EditRapport.Id);
        }

        /// <summary>The report as stored in SQLite, its details read back as the list opens a report.</summary>
        Rapport Stored(int id) => _device.Do(() =>
        {
            var rapport = AppManager.RapportManager.GetRapports(RapportsType.Undefined).Single(r => r.Id == id);
            // OpenRapportTemp fills Details from the stored JSON, so the test sees what was saved
            // rather than the open report.
            AppManager.RapportManager.OpenRapportTemp(rapport);
            return rapport;
        });

        [Fact]
        public void NewReportIsDatedNowAndFilledWithTheFavourites()
        {
            With(new[] { "V300", "P1002", "L200", "MArmierungseisen 10 mm" }, () =>
            {
                // Taken before the report exists; the stored date has to lie between one second
                // before this and now.
                var start = DateTime.Now;
                var id = NewReport("24002");

                var screen = _device.Screen();
                Assert.Contains("[date] " + start.ToString("dd.MM.yyyy"), screen);
                // The favourite activity 300 is already in the new report's project tab.
                Assert.Contains("[row] 300 | Betonarbeiten", screen);
                // Back in the list, the report shows the project's name and its date.
                Assert.Contains("Sanierung Schulhaus Rosenau | " + start.ToString("dd.MM.yyyy"), _device.Run("back"));

                var stored = Stored(id);
                Assert.InRange(stored.DATUM, start.AddSeconds(-1), DateTime.Now);
                var details = stored.Details;
                var vorgang = Assert.Single(details.Vorgaenge);
                Assert.Equal("300", vorgang.NK_CODE);
                var personal = Assert.Single(details.PersonalList);
                var entry = Assert.Single(personal.Vorgaenge);
                // The favourite employee 1002 gets one entry for the favourite activity, with wage
                // type 100 in hours; the favourite wage type 200 goes into the absences instead.
                Assert.Equal((1002, vorgang.ID, 100, "h"), (personal.INR, entry.ID_VORGANG, entry.LSTA, entry.LSTA_EH));
                var absenz = Assert.Single(details.PersonalAbsenzenList);
                Assert.Equal((1002, 200), (absenz.INR, Assert.Single(absenz.Lohnarten).LSTA));
                var material = Assert.Single(details.MaterialList);
                // The favourite material has one entry, linked to the same activity.
                Assert.Equal(("Armierungseisen 10 mm", vorgang.ID), (material.TEXT, Assert.Single(material.Vorgaenge).ID_VORGANG));
            });
        }

        [Fact]
        public void ProjectTabChoosesProjectAndDateAndEditsActivities()
        {
            With(new[] { "P1001", "MZement CEM II 25 kg" }, () =>
            {
                var daysBack = _device.Do(() => Device.Get<ISettingsAdapter>().AllowReporingDaysBack);
                var id = NewReport();
                // Tapping the project name opens the project list, where 24003 replaces 24001; its
                // name then shows in the tab.
                var screen = Tap(_device.Screen(), "[tap] Neubau MFH Sonnenhalde");
                screen = Tap(screen, "[row] 24003");
                Assert.Contains("[tap] Umbau Bäckerei Huber", screen);

                // A date further back than allowed stays at the earliest allowed day.
                screen = _device.Run($"pick {At(screen, "[date]")} {DateTime.Today.AddDays(-daysBack - 3):yyyy-MM-dd}");
                Assert.Contains("[date] " + DateTime.Today.AddDays(-daysBack).ToString("dd.MM.yyyy"), screen);
                // Yesterday is allowed; the stored date is checked against it below.
                screen = _device.Run($"pick {At(screen, "[date]")} {DateTime.Today.AddDays(-1):yyyy-MM-dd}");

                // Neu in the project tab opens the activity list, where each tapped row is added;
                // back returns to the tab.
                screen = Tap(screen, "[tool] Neu");
                screen = Tap(screen, "Baustelleneinrichtung");
                screen = Tap(screen, "Mauerwerk");
                screen = _device.Run("back");
                Assert.Contains("[row] 100 | Baustelleneinrichtung", screen);

                screen = Tap(screen, "[row] 100 | Baustelleneinrichtung");
                // Only the first character of "AB" is kept: the line of the Kategorie entry ends
                // right after "A".
                screen = Type(screen, "AB", "Kategorie", "[entry]");
                Assert.Contains("[entry] A" + Environment.NewLine, screen);
                screen = Type(screen, "R-17", "Code", "[entry]");
                screen = Type(screen, "Fundament Ost", "[editor]");
                screen = _device.Run("back");

                // Hours and material on both activities, then Mauerwerk goes: its entries and their share of the totals go too.
                screen = Tap(screen, "[tab] Personal");
                // Hours per employee per activity: 3.5 and 2.25, so Müller's total is 5.75 before
                // the delete. Material has 3 and 2.5, 5.5 in all.
                screen = Type(screen, "3.5", "Müller Peter", "Baustelleneinrichtung", "[entry]");
                screen = Type(screen, "2.25", "Müller Peter", "Mauerwerk", "[entry]");
                screen = Tap(screen, "[tab] Material");
                screen = Type(screen, "3", "Zement CEM II 25 kg", "Baustelleneinrichtung", "[entry]");
                screen = Type(screen, "2.5", "Zement CEM II 25 kg", "Mauerwerk", "[entry]");
                screen = Tap(screen, "[tab] Projekt");
                screen = _device.Run("hold " + At(screen, "[row] 200 | Mauerwerk"));
                screen = Tap(screen, "[action] Löschen");
                // Deleting Mauerwerk removes its rows on every tab, and the totals lose its share:
                // hours 5.75 → 3.50, cement 5.5 → 3.
                Assert.DoesNotContain("Mauerwerk", screen);
                Assert.Contains($"[tap] {3.5:F2}", Line(Tap(screen, "[tab] Personal"), "Müller Peter", "[tap]"));
                // A fresh dump, since the previous one was only used inside Line.
                Assert.Contains("[group] Zement CEM II 25 kg | Sack | 3", Tap(_device.Screen(), "[tab] Material"));
                _device.Run("back");

                var stored = Stored(id);
                // The project and yesterday's date are stored; AUFTR_NR is compared as a long.
                Assert.Equal((24003L, DateTime.Today.AddDays(-1)), (stored.AUFTR_NR, stored.DATUM.Date));
                var vorgang = Assert.Single(stored.Details.Vorgaenge);
                // Category, code and text of the activity as typed, the category cut to "A".
                Assert.Equal(("100", "A", "R-17", "Fundament Ost"), (vorgang.NK_CODE, vorgang.KATEGORIE, vorgang.RCODE, vorgang.TEXT));
                Assert.Equal((3.5, 3.0), (Assert.Single(stored.Details.PersonalList).MENGE_TOTAL, Assert.Single(stored.Details.MaterialList).MENGE_TOTAL));
            }, timeRecording: false);
        }

        [Fact]
        public void StaffTabAddsEmployeesHoursTotalWageTypeAndDeletesAfterConfirming()
        {
            // Without time recording the employee's total is the sum of the hours typed (the time recording tests have the other case).
            With(new[] { "V100", "V200" }, () =>
            {
                var id = NewReport();
                var screen = Tap(_device.Screen(), "[tab] Personal");
                screen = Tap(screen, "[tool] Neu");
                screen = Tap(screen, "Müller Peter");
                screen = Tap(screen, "Weber Luca");
                screen = _device.Run("back");

                // Müller has 3.5 + 2 = 5.5 in total; "zwei" is not a number, so Weber's total
                // stays 0.00.
                screen = Type(screen, "3.5", "Müller Peter", "Baustelleneinrichtung", "[entry]");
                screen = Type(screen, "2", "Müller Peter", "Mauerwerk", "[entry]");
                screen = Type(screen, "zwei", "Weber Luca", "Mauerwerk", "[entry]");
                Assert.Contains($"[tap] {5.5:F2}", Line(screen, "Müller Peter", "[tap]"));
                Assert.Contains($"[tap] {0:F2}", Line(screen, "Weber Luca", "[tap]"));

                // The wage-type button of the Mauerwerk row opens the wage types; picking 110
                // replaces 100 on that row only.
                screen = Tap(screen, "Müller Peter", "Mauerwerk", "[button] 100");
                Assert.Contains("== Lohnarten ==", screen);
                screen = Tap(screen, "[row] 110 | Überstunden");
                Assert.Contains("[button] 110", Line(screen, "Müller Peter", "Mauerwerk", "[button]"));

                screen = Tap(screen, "Weber Luca", "[button] X");
                // Removing an employee asks first; Abbrechen keeps him, Entfernen removes him.
                Assert.Contains("Wollen Sie Weber Luca wirklich aus dem Rapport entfernen?", screen);
                screen = _device.Run("answer Abbrechen");
                Assert.Contains("Weber Luca", screen);
                screen = Tap(screen, "Weber Luca", "[button] X");
                Assert.DoesNotContain("Weber Luca", _device.Run("answer Entfernen"));
                _device.Run("back");

                var details = Stored(id).Details;
                var personal = Assert.Single(details.PersonalList);
                Assert.Equal((1001, 5.5), (personal.INR, personal.MENGE_TOTAL));
                // The remaining entries keep their hours and wage types: 3.5 with 100, 2 with 110.
                Assert.Equal(new[] { (3.5, 100), (2.0, 110) }, personal.Vorgaenge.Select(v => (v.MENGE, v.LSTA)));
                // Weber's absence row is gone with him, and only Müller's remains.
                Assert.Equal(1001, Assert.Single(details.PersonalAbsenzenList).INR);
            }, timeRecording: false);
        }

        [Fact]
        public void HoursReadBackUnderCommaDecimalCulture()
        {
            // German uses a comma as decimal separator; the culture is put back in finally, so
            // other tests keep theirs.
            var german = CultureInfo.GetCultureInfo("de-DE");
            var saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = german;
            try
            {
                var converter = new DoubleConverter();
                var shown = converter.Convert(1234.5, typeof(string), null, german);
                // The converter still shows a point and no thousands separator, "1234.50", and
                // reads that text back to 1234.5.
                Assert.Equal("1234.50", shown);
                Assert.Equal(1234.5, converter.ConvertBack(shown, typeof(double), null, german));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void AbsencesTabAddsAbsenceWageTypesAndQuantitiesPerEmployee()
        {
            With(new[] { "P1001", "P1002" }, () =>
            {
                var id = NewReport();
                var screen = Tap(_device.Screen(), "[tab] Spesen/Absenzen");
                screen = Tap(screen, "[tool] Neu");
                // The list of absence wage types does not offer the normal work type.
                Assert.DoesNotContain("Normalarbeit", screen);
                screen = Tap(screen, "Ferien");
                screen = Tap(screen, "Krankheit");
                screen = _device.Run("back");

                screen = Type(screen, "8", "Müller Peter", "Ferien", "[entry]");
                Type(screen, "1.5", "Schmid Anna", "Krankheit", "[entry]");
                _device.Run("back");

                var absenzen = Stored(id).Details.PersonalAbsenzenList;
                // Each employee has every chosen absence type, the ones not typed at 0: Anna
                // (1002) "200=0 210=1.5". Invariant formatting keeps the point in 1.5.
                Assert.Equal(new[] { "1001: 200=8 210=0", "1002: 200=0 210=1.5" },
                    absenzen.Select(p => p.INR + ":" + string.Concat(p.Lohnarten.Select(l => FormattableString.Invariant($" {l.LSTA}={l.MENGE}")))));
            });
        }

        [Fact]
        public void MaterialTabAddsQuantitiesPerActivityTotalsAndDeletes()
        {
            With(new[] { "V100", "V200" }, () =>
            {
                var id = NewReport();
                var screen = Tap(_device.Screen(), "[tab] Material");
                screen = Tap(screen, "[tool] Neu");
                screen = Tap(screen, "Zement CEM II 25 kg");
                screen = Tap(screen, "Backstein 30x19x14");
                screen = _device.Run("back");

                screen = Type(screen, "3", "Zement CEM II 25 kg", "Baustelleneinrichtung", "[entry]");
                screen = Type(screen, "2.5", "Zement CEM II 25 kg", "Mauerwerk", "[entry]");
                // The group line sums the quantities over the activities: 3 + 2.5 = 5.5, in the
                // unit Sack.
                Assert.Contains("[group] Zement CEM II 25 kg | Sack | 5.5", screen);
                // A material goes on tapping X, with no dialog to answer.
                screen = Tap(screen, "Backstein 30x19x14", "[button] X");
                Assert.DoesNotContain("Backstein", screen);
                _device.Run("back");

                var material = Assert.Single(Stored(id).Details.MaterialList);
                // Only the cement is stored, with its total and one quantity per activity.
                Assert.Equal(("Zement CEM II 25 kg", 5.5), (material.TEXT, material.MENGE_TOTAL));
                Assert.Equal(new[] { 3.0, 2.5 }, material.Vorgaenge.Select(v => v.MENGE));
            });
        }

        [Fact]
        public void AddedActivityGetsAnEntryInEveryStaffAndMaterialRow()
        {
            With(new[] { "P1001", "P1003", "MZement CEM II 25 kg" }, () =>
            {
                var rapport = new Rapport { DATUM = DateTime.Now };
                _device.Do(() =>
                {
                    // Built through the manager without the screen: the report is added, opened,
                    // sent the message that adds activity 300, then closed.
                    AppManager.RapportManager.AddRapport(rapport);
                    AppManager.RapportManager.OpenRapport(rapport);
                    var vorgang = AppManager.MasterDataManager.GetMasterDataVorgaenge().Single(v => v.NK_CODE == "300");
                    // The open report takes the activities from this message, sent under its Key.
                    MessagingCenter.Send(new RapportVorgaengeAddMessage { Vorgaenge = new ObservableCollection<Vorgang> { vorgang } }, RapportVorgaengeAddMessage.Key);
                    AppManager.RapportManager.CloseRapport(rapport);
                });

                var details = Stored(rapport.Id).Details;
                var id = Assert.Single(details.Vorgaenge).ID;
                Assert.Equal(new[] { (1001, id, "300", 100, "h"), (1003, id, "300", 110, "h") },
                    details.PersonalList.Select(p => Assert.Single(p.Vorgaenge)).Select(v => (v.Personal.INR, v.ID_VORGANG, v.NK_CODE, v.LSTA, v.LSTA_EH)));
                // The favourite material is linked to the new activity as well.
                Assert.Equal(id, Assert.Single(Assert.Single(details.MaterialList).Vorgaenge).ID_VORGANG);
            });
        }

        [Fact]
        public void DetailsSurviveTheJsonRoundTripThroughSQLite()
        {
            With(new[] { "V100", "P1001", "L200", "MZement CEM II 25 kg" }, () =>
            {
                var rapport = new Rapport { DATUM = DateTime.Now };
                _device.Do(() =>
                {
                    AppManager.RapportManager.AddRapport(rapport);
                    AppManager.RapportManager.OpenRapport(rapport);
                    var details = rapport.Details;
                    details.Vorgaenge[0].KATEGORIE = "B";
                    details.Vorgaenge[0].TEXT = "Schalung";
                    // [0][0] is the first entry of the first employee, absence or material row.
                    details.PersonalList[0][0].MENGE = 7.5;
                    details.PersonalAbsenzenList[0][0].MENGE = 1;
                    details.MaterialList[0][0].MENGE = 4;
                    AppManager.RapportManager.CloseRapport(rapport);
                });

                var stored = Stored(rapport.Id);
                // The details read back serialize to the same JSON as the stored DetailsJSON, so
                // the round trip loses nothing.
                Assert.Equal(rapport.DetailsJSON, JsonConvert.SerializeObject(stored.Details));
                Assert.Equal(7.5, stored.Details.PersonalList[0].MENGE_TOTAL);

                // The hours read back are linked to their employee again: a changed hour updates the total.
                stored.Details.PersonalList[0][0].MENGE = 6;
                Assert.Equal(6.0, stored.Details.PersonalList[0].MENGE_TOTAL);
            });
        }
    }
}
