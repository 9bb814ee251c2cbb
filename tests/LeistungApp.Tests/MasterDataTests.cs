using System;
using System.IO;
using System.Linq;
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Controllers.Database;
using LeistungApp.Models;
using LeistungApp.Views.MasterPage;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LeistungApp.Tests
{
    [Collection("device")]
    public class MasterDataTests
    {
        readonly Device _device;

        public MasterDataTests(Device device) => _device = device;

        /// <summary>MEIERBAU's data in the stand-in servers' data file.</summary>
        static JToken Data(string list) =>
            JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))["domains"]["MEIERBAU"][list];

        /// <summary>
        /// Turns values to strings and sorts them, so JSON values and model properties compare as
        /// sets of text whatever their order or type: a JSON number 24001 and a long 24001 both
        /// give "24001".
        /// </summary>
        static string[] Sorted(System.Collections.Generic.IEnumerable<object> values) => values.Select(v => v.ToString()).OrderBy(v => v).ToArray();

        /// <summary>Opens a main page through the flyout menu.</summary>
        string Menu(string entry)
        {
            // Opens the flyout, then taps the row with that entry's text in the dump that comes
            // back.
            var screen = _device.Run("tap " + Device.Number(_device.Screen(), "[menu]"));
            return _device.Run("tap " + Device.Number(screen, "[row] " + entry));
        }

        [Fact]
        public void MainMenuOpensItsPagesAndFirstLoginOnDomainLoadsMasterData()
        {
            _device.Do(() =>
            {
                // With no domain and no refresh time stored, the next login counts as the first on
                // the domain and has to load the master data.
                Device.Get<ISettingsAdapter>().Domain = null;
                Device.Get<ISettingsAdapter>().LastMasterDataRefresh = null;
            });

            Assert.Contains("== Rapporte ==", _device.LoginBehindLicence());
            Assert.NotNull(_device.Do(() => Device.Get<ISettingsAdapter>().LastMasterDataRefresh));
            // The projects stored after that login are exactly the ones in data.json.
            Assert.Equal(Sorted(Data("LEISTUNG_PROJEKTE").Select(p => p["PRJID"])),
                Sorted(_device.Do(() => AppManager.MasterDataManager.GetMasterDataProjekte()).Select(p => p.PRJID)));

            Assert.Contains("== Abgegebene Rapporte ==", Menu("Abgegebene Rapporte"));
            Assert.Contains("== Tagesübersicht ==", Menu("Tagesübersicht"));
            Assert.Contains("== Einstellungen ==", Menu("Einstellungen"));
            Assert.Contains("== Rapporte ==", Menu("Rapporte"));
        }

        [Fact]
        public void RefreshMasterDataStoresListsAndSettingsKeepsFavourites()
        {
            _device.LoginBehindLicence();
            var manager = AppManager.MasterDataManager;
            // Lists every favourite as prefix plus key (V activity, L wage type of both kinds, P
            // employee, M material), sorted and joined, so one string compares before and after a
            // refresh.
            string Favourites() => _device.Do(() => string.Join(",",
                manager.GetMasterDataVorgaenge().Where(x => x.IsFavorit).Select(x => "V" + x.NK_CODE)
                    .Concat(manager.GetMasterDataLohnarten(false).Concat(manager.GetMasterDataLohnarten(true)).Where(x => x.IsFavorit).Select(x => "L" + x.LSTA))
                    .Concat(manager.GetMasterDataPersonal().Where(x => x.IsFavorit).Select(x => "P" + x.INR))
                    .Concat(manager.GetMasterDataMaterial().Where(x => x.IsFavorit).Select(x => "M" + x.TEXT))
                    .OrderBy(x => x)));
            var favourites = Favourites();
            var settings = Device.Get<ISettingsAdapter>();
            _device.Do(() =>
            {
                // Old values that the refresh has to replace with the server's answer, which the
                // assertions below expect: 7 days back, time reporting on from 1 January 2024.
                settings.LastMasterDataRefresh = "01.01.2000 00:00:00";
                settings.AllowReporingDaysBack = 0;
                settings.IsTimeReporingAvailable = false;
            });

            var screen = Menu("Einstellungen");
            Assert.Contains("01.01.2000 00:00:00", screen);
            // RunUntil, because the refresh loads the lists from the server before the page
            // updates.
            screen = _device.RunUntil("tap " + Device.Number(screen, "Stammdaten aktualisieren"));

            var refreshed = _device.Do(() => settings.LastMasterDataRefresh);
            Assert.NotEqual("01.01.2000 00:00:00", refreshed);
            // The new refresh time shows on the page, after a space.
            Assert.Contains(" " + refreshed, screen);
            Assert.Equal(7, _device.Do(() => settings.AllowReporingDaysBack));
            Assert.True(_device.Do(() => settings.IsTimeReporingAvailable));
            Assert.Equal(new DateTime(2024, 1, 1), _device.Do(() => settings.TimeReporingAvailableAfter));
            Assert.Equal(Sorted(Data("LEISTUNG_PROJEKTE").Select(x => x["PRJID"])), Sorted(_device.Do(() => manager.GetMasterDataProjekte()).Select(x => x.PRJID)));
            Assert.Equal(Sorted(Data("LEISTUNG_VORGAENGE").Select(x => x["NK_CODE"])), Sorted(_device.Do(() => manager.GetMasterDataVorgaenge()).Select(x => x.NK_CODE)));
            Assert.Equal(Sorted(Data("LEISTUNG_LOHNARTEN").Select(x => x["LSTA"])),
                Sorted(_device.Do(() => manager.GetMasterDataLohnarten(false).Concat(manager.GetMasterDataLohnarten(true)).ToList()).Select(x => (object)x.LSTA)));
            Assert.Equal(Sorted(Data("LEISTUNG_PERSONAL").Select(x => x["INR"])), Sorted(_device.Do(() => manager.GetMasterDataPersonal()).Select(x => (object)x.INR)));
            Assert.Equal(Sorted(Data("LEISTUNG_MATERIAL").Select(x => x["TEXT"])), Sorted(_device.Do(() => manager.GetMasterDataMaterial()).Select(x => x.TEXT)));
            Assert.Equal(favourites, Favourites());

            // A refresh whose insert fails (a trigger refuses it) keeps the stored activities and favourites.
            var database = Device.Get<IDatabaseService>();
            // A TEMP trigger aborts every insert into Vorgaenge with the message
            // "RefuseActivities", so the next refresh fails while storing the activities, and the
            // message shows in the database error dialog.
            _device.Do(() => database.RunInContext(db => db.Execute("CREATE TEMP TRIGGER RefuseActivities BEFORE INSERT ON Vorgaenge BEGIN SELECT RAISE(ABORT, 'RefuseActivities'); END")));
            try
            {
                Assert.Contains("Datenbankfehler: RefuseActivities", _device.RunUntil("tap " + Device.Number(screen, "Stammdaten aktualisieren")));
                _device.Run("answer OK");
            }
            finally
            {
                // Dropped in finally, so later refreshes in this test and in other tests can
                // insert again.
                _device.Do(() => database.RunInContext(db => db.Execute("DROP TRIGGER temp.RefuseActivities")));
            }

            // After the failed refresh the activities are still those of the first refresh, and
            // the favourites are unchanged.
            Assert.Equal(Sorted(Data("LEISTUNG_VORGAENGE").Select(x => x["NK_CODE"])), Sorted(_device.Do(() => manager.GetMasterDataVorgaenge()).Select(x => x.NK_CODE)));
            Assert.Equal(favourites, Favourites());
        }

        [Fact]
        public void ServerVersionDecidesTimeRecording()
        {
            // Version 22.0.0 enables time recording, 21.0.0 does not, and text that is not a
            // version does not either.
            Assert.True(new MySeldenorRestApiVersionResponse { VersionString = "22.0.0" }.IsTimeRecordingFeatureAvailable());
            Assert.False(new MySeldenorRestApiVersionResponse { VersionString = "21.0.0" }.IsTimeRecordingFeatureAvailable());
            Assert.False(new MySeldenorRestApiVersionResponse { VersionString = "unbekannt" }.IsTimeRecordingFeatureAvailable());
        }

        [Fact]
        public void ListAndSearchOpenAndSubmittedReports()
        {
            _device.LoginBehindLicence();
            // A unique mark, so a search finds only the two reports made here among whatever else
            // is stored.
            var mark = "mark-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var open = new Rapport { DATUM = DateTime.Now, AUFTR_NR = 24001, PRJDESCR = mark + " offen" };
            var submitted = new Rapport { DATUM = DateTime.Now, AUFTR_NR = 24002, PRJDESCR = mark + " abgegeben", ABGEGEBEN = true };
            _device.Do(() =>
            {
                AppManager.RapportManager.AddRapport(open);
                AppManager.RapportManager.AddRapport(submitted);
            });
            // One "[row]" line per report in the dump.
            int Rows(string screen) => screen.Split('\n').Count(l => l.Contains("[row]"));

            try
            {
                var screen = Menu("Rapporte");
                // The open list shows as many rows as the manager holds open reports.
                Assert.Equal(_device.Do(() => AppManager.RapportManager.GetRapports(RapportsType.Offene).Count), Rows(screen));
                // Searching for the mark in upper case still finds the lower-case description, and
                // only the open report shows in the open list.
                screen = _device.Run("type " + Device.Number(screen, "[search]") + " " + mark.ToUpperInvariant());
                Assert.Equal(1, Rows(screen));
                Assert.Contains(mark + " offen", screen);
                // The mark followed by a word that no description has gives no rows.
                Assert.Equal(0, Rows(_device.Run("type " + Device.Number(screen, "[search]") + " " + mark + " fehlt")));

                screen = Menu("Abgegebene Rapporte");
                Assert.Equal(_device.Do(() => AppManager.RapportManager.GetRapports(RapportsType.Abgegebene).Count), Rows(screen));
                screen = _device.Run("type " + Device.Number(screen, "[search]") + " " + mark);
                Assert.Equal(1, Rows(screen));
                Assert.Contains(mark + " abgegeben", screen);
            }
            finally
            {
                // Deleted in finally, so the lists of later tests do not see the two reports.
                _device.Do(() =>
                {
                    AppManager.RapportManager.DeleteRapport(open);
                    AppManager.RapportManager.DeleteRapport(submitted);
                });
            }
        }

        [Fact]
        public void FavouriteFromActivityListIsStoredAndKeptAcrossRefresh()
        {
            _device.LoginBehindLicence();
            // Reads the stored favourite flag of activity 400, the row the list shows as
            // "Aufräumen".
            bool Stored() => _device.Do(() => AppManager.MasterDataManager.GetMasterDataVorgaenge().Single(x => x.NK_CODE == "400").IsFavorit);
            var before = Stored();

            var screen = Menu("Rapporte");
            // Neu in the reports opens the project list; picking 24001 opens the new report, where
            // Neu opens the activity list.
            screen = _device.Run("tap " + Device.Number(screen, "[tool] Neu"));
            screen = _device.Run("tap " + Device.Number(screen, "[row] 24001"));
            screen = _device.Run("tap " + Device.Number(screen, "[tool] Neu"));
            Assert.Contains("== Vorgänge ==", screen);
            // Holding the row opens its context actions, among them "Favorit", which flips the
            // flag.
            screen = _device.Run("hold " + Device.Number(screen, "Aufräumen"));
            screen = _device.Run("tap " + Device.Number(screen, "[action] Favorit"));

            try
            {
                // The flipped state shows as the favorit.png icon on the row and is stored too.
                Assert.Equal(!before, screen.Split('\n').Single(l => l.Contains("Aufräumen")).Contains("favorit.png"));
                Assert.Equal(!before, Stored());

                // Twice back leaves the activity list and the report before the refresh in the
                // settings.
                _device.Run("back", "back");
                screen = Menu("Einstellungen");
                _device.RunUntil("tap " + Device.Number(screen, "Stammdaten aktualisieren"));
                // The refresh replaces the activities but keeps the flag.
                Assert.Equal(!before, Stored());
            }
            finally
            {
                _device.Do(() =>
                {
                    var vorgang = AppManager.MasterDataManager.GetMasterDataVorgaenge().Single(x => x.NK_CODE == "400");
                    // Puts back the flag from before, so the test can run again and other tests
                    // see the same favourites.
                    vorgang.IsFavorit = before;
                    AppManager.MasterDataManager.UpdateVorgang(vorgang);
                });
            }
        }

        [Fact]
        public void TimeReportingAppliesWhenOnAndReportNotBeforeItsStartDay()
        {
            var settings = Device.Get<ISettingsAdapter>();
            // The two settings are saved as a tuple and written back in finally.
            var saved = _device.Do(() => (settings.IsTimeReporingAvailable, settings.TimeReporingAvailableAfter));
            // The report's day is 10 June 2024, at 00:30.
            var rapport = new Rapport { DATUM = new DateTime(2024, 6, 10, 0, 30, 0) };

            try
            {
                _device.Do(() =>
                {
                    settings.IsTimeReporingAvailable = false;
                    settings.TimeReporingAvailableAfter = null;
                    // With time reporting off, no report qualifies, whatever its date.
                    Assert.False(settings.IsTimeReporingAvailable(rapport));

                    settings.IsTimeReporingAvailable = true;
                    // On and with no start day, every report qualifies.
                    Assert.True(settings.IsTimeReporingAvailable(rapport));

                    settings.TimeReporingAvailableAfter = new DateTime(2024, 6, 10, 18, 0, 0);
                    // The start is 18:00 on the report's own day, yet the report at 00:30 still
                    // qualifies: only the day counts. A report of 9 June at 23:59, the day before,
                    // does not.
                    Assert.True(settings.IsTimeReporingAvailable(rapport));
                    Assert.False(settings.IsTimeReporingAvailable(new Rapport { DATUM = new DateTime(2024, 6, 9, 23, 59, 0) }));
                });
            }
            finally
            {
                _device.Do(() =>
                {
                    settings.IsTimeReporingAvailable = saved.IsTimeReporingAvailable;
                    settings.TimeReporingAvailableAfter = saved.TimeReporingAvailableAfter;
                });
            }
        }
    }
}
