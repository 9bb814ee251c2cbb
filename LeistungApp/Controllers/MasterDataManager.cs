/*
 * Pulls master data from a REST service into the local SQLite database and serves it back to the
 * app. RefreshMasterDataAsync runs one refresh step per category in turn. Most steps fetch a list
 * from the server and replace the matching local table. Before replacing processes, wage types,
 * employees and materials, the step reads the rows flagged IsFavorit and copies that flag onto
 * matching new rows, so favorites set locally survive a refresh. Settings go to the settings
 * adapter instead of the database, and every database access runs through RunInContext, tagged
 * with the calling method's name.
 */
using LeistungApp.Adapters;
using LeistungApp.Controllers.Database;
using LeistungApp.Extentions;
using LeistungApp.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LeistungApp.Controllers
{
    public class MasterDataManager
    {
        readonly IDatabaseService _databaseService;
        readonly IRestService _restService;
        readonly ISettingsAdapter _settingsAdapter;

        public MasterDataManager(IRestService restService, IDatabaseService databaseService, ISettingsAdapter settingsAdapter)
        {
            _restService = restService;
            _databaseService = databaseService;
            _settingsAdapter = settingsAdapter;
        }

        /// <summary>
        /// Each step is awaited before the next starts, so settings are applied before any table is
        /// touched. The method returns true whenever it reaches the end; if any step throws, the
        /// later steps and the timestamp update are skipped.
        /// </summary>
        public async Task<bool> RefreshMasterDataAsync()
        {
            await RefreshSettingsAsync();
            await RefreshProjectsAsync();
            await RefreshProcessesAsync();
            await RefreshWageTypesAsync();
            await RefreshEmployeesAsync();
            await RefreshMaterialsAsync();

            // Stored as a local-time string, day first with a 24-hour clock, rather than as a
            // DateTime.
            _settingsAdapter.LastMasterDataRefresh = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");

            return true;
        }

        /// <summary>
        /// Time recording is enabled only when the server version reports the feature and the
        /// server settings turn it on. A null version still applies the days-back limit but
        /// disables time recording. When no settings come back, all three values fall back to 0,
        /// false and default.
        /// </summary>
        private async Task RefreshSettingsAsync()
        {
            var version = await _restService.GetServerVersionAsync();

            // The type pattern fails for a null result, which then takes the reset branch below.
            if (await _restService.RefreshMasterDataSettings() is Settings settings)
            {
                _settingsAdapter.AllowReporingDaysBack = settings.AllowRapportingDaysBack;

                if (version != null)
                {
                    _settingsAdapter.IsTimeReporingAvailable = version.IsTimeRecordingFeatureAvailable() && settings.UseTimeRecording;
                    _settingsAdapter.TimeReporingAvailableAfter = settings.UseTimeRecordingAfter;
                }
                else
                {
                    _settingsAdapter.IsTimeReporingAvailable = false;
                    _settingsAdapter.TimeReporingAvailableAfter = default;
                }
            }
            else
            {
                _settingsAdapter.AllowReporingDaysBack = 0;
                _settingsAdapter.IsTimeReporingAvailable = false;
                _settingsAdapter.TimeReporingAvailableAfter = default;
            }
        }

        /// <summary>
        /// Unlike the other tables, projects get no favorite carry-over and no DeleteAll here. The
        /// fetched rows go straight to SafeInsertAll, and nothing changes when the server returns
        /// no list.
        /// </summary>
        private async Task RefreshProjectsAsync()
        {
            if (await _restService.RefreshMasterDataProjekte() is List<Projekt> projects)
            {
                _databaseService.RunInContext((sqlite) =>
                {
                    sqlite.SafeInsertAll(projects, true);
                }, nameof(RefreshProjectsAsync));
            }
        }

        private async Task RefreshProcessesAsync()
        {
            // Favorites are read before the server call, because the table is wiped further down.
            // The result is null-checked before use.
            var lFavoritesVorgaenge = _databaseService.RunInContext((sqlite) =>
            {
                return sqlite.Query<Vorgang>("SELECT * FROM Vorgaenge WHERE IsFavorit=1");
            }, nameof(RefreshProcessesAsync));

            if (await _restService.RefreshMasterDataVorgaenge() is List<Vorgang> vorgaenge)
            {
                if (lFavoritesVorgaenge != null)
                {
                    foreach (var itemSource in lFavoritesVorgaenge)
                    {
                        // Only IsFavorit is carried over, matched on NK_CODE. If an old favorite
                        // has NK_CODE "A" and the new list also has "A", that new row is flagged.
                        // If "A" is gone from the new list, the favorite is dropped with the old
                        // table.
                        var targetItem = vorgaenge.Find(t => t.NK_CODE == itemSource.NK_CODE);
                        if (targetItem != null)
                            targetItem.IsFavorit = true;
                    }
                }

                _databaseService.RunInContext((sqlite) =>
                {
                    // Delete and insert happen together in one transaction, so the table is
                    // replaced wholesale rather than merged, and a failed insert keeps the old rows.
                    sqlite.RunInTransaction(() =>
                    {
                        sqlite.DeleteAll<Vorgang>();
                        sqlite.InsertAll(vorgaenge, true);
                    });
                }, nameof(RefreshProcessesAsync));
            }
        }

        private async Task RefreshWageTypesAsync()
        {
            var lFavoritesLohnarten = _databaseService.RunInContext((sqlite) =>
            {
                return sqlite.Query<Lohnart>("SELECT * FROM Lohnarten WHERE IsFavorit=1");
            }, nameof(RefreshWageTypesAsync));

            if (await _restService.RefreshMasterDataLohnarten() is List<Lohnart> lohnarten)
            {
                if (lFavoritesLohnarten != null)
                {
                    foreach (var itemSource in lFavoritesLohnarten)
                    {
                        // Same carry-over as for processes, keyed on LSTA.
                        var targetItem = lohnarten.Find(t => t.LSTA == itemSource.LSTA);
                        if (targetItem != null)
                            targetItem.IsFavorit = true;
                    }
                }

                _databaseService.RunInContext((sqlite) =>
                {
                    // Delete and insert share one transaction here too, so a failed insert leaves
                    // the previous wage types in place.
                    sqlite.RunInTransaction(() =>
                    {
                        sqlite.DeleteAll<Lohnart>();
                        sqlite.InsertAll(lohnarten, true);
                    });
                }, nameof(RefreshWageTypesAsync));
            }
        }

        private async Task RefreshEmployeesAsync()
        {
            var lFavoritesPersonal = _databaseService.RunInContext((sqlite) =>
            {
                return sqlite.Query<Personal>("SELECT * FROM Personal WHERE IsFavorit=1");
            }, nameof(RefreshEmployeesAsync));

            if (await _restService.RefreshMasterDataPersonal() is List<Personal> personal)
            {
                if (lFavoritesPersonal != null)
                {
                    foreach (var itemSource in lFavoritesPersonal)
                    {
                        // Employees are matched on INR; favorites whose INR no longer comes from
                        // the server are lost.
                        var targetItem = personal.Find(t => t.INR == itemSource.INR);
                        if (targetItem != null)
                            targetItem.IsFavorit = true;
                    }
                }

                _databaseService.RunInContext((sqlite) =>
                {
                    sqlite.RunInTransaction(() =>
                    {
                        sqlite.DeleteAll<Personal>();
                        sqlite.InsertAll(personal, true);
                    });
                }, nameof(RefreshEmployeesAsync));
            }
        }

        private async Task RefreshMaterialsAsync()
        {
            var lFavoritesMaterial = _databaseService.RunInContext((sqlite) =>
            {
                return sqlite.Query<Material>("SELECT * FROM Material WHERE IsFavorit=1");
            }, nameof(RefreshMaterialsAsync));

            if (await _restService.RefreshMasterDataMaterial() is List<Material> material)
            {
                if (lFavoritesMaterial != null)
                {
                    foreach (var itemSource in lFavoritesMaterial)
                    {
                        // Materials are matched on TEXT. If several new rows share one TEXT,
                        // List.Find flags only the first of them.
                        var targetItem = material.Find(t => t.TEXT == itemSource.TEXT);
                        if (targetItem != null)
                            targetItem.IsFavorit = true;
                    }
                }

                _databaseService.RunInContext((sqlite) =>
                {
                    sqlite.RunInTransaction(() =>
                    {
                        sqlite.DeleteAll<Material>();
                        sqlite.InsertAll(material, true);
                    });
                }, nameof(RefreshMaterialsAsync));
            }
        }



        /// <summary>
        /// Returns every stored project, in whatever order SQLite yields without an ORDER BY.
        /// </summary>
        public IList<Projekt> GetMasterDataProjekte()
        {
            return _databaseService.RunInContext((sqlite) =>
            {
                return sqlite.Query<Projekt>("SELECT * FROM Projekte");
            }, nameof(GetMasterDataProjekte));
        }

        public IList<Vorgang> GetMasterDataVorgaenge()
        {
            return _databaseService.RunInContext((sqlite) =>
            {
                return sqlite.Query<Vorgang>("SELECT * FROM Vorgaenge");
            }, nameof(GetMasterDataVorgaenge));
        }

        /// <summary>
        /// Filters by a numeric group passed as a query parameter. The bool overload below covers
        /// the fixed split between group 1 and everything else.
        /// </summary>
        public IList<Lohnart> GetMasterDataLohnarten(int iLSTAGruppe)
        {
            return _databaseService.RunInContext((sqlite) =>
            {
                return sqlite.Query<Lohnart>("SELECT * FROM Lohnarten WHERE GRUPPE = ?", iLSTAGruppe);
            }, nameof(GetMasterDataLohnarten));
        }

        /// <summary>
        /// Takes the first group-1 wage type, or null when there is none. With no ORDER BY, which
        /// row counts as first depends on SQLite's scan order.
        /// </summary>
        public Lohnart GetDefaultWageType()
        {
            return _databaseService.RunInContext((sqlite) =>
            {
                return sqlite.Query<Lohnart>("SELECT * FROM Lohnarten WHERE GRUPPE = 1").FirstOrDefault();
            }, nameof(GetDefaultWageType));
        }

        /// <summary>
        /// Writes the whole row by its primary key. A flag saved here, such as IsFavorit, is what
        /// the next refresh reads back and carries over.
        /// </summary>
        public void UpdateVorgang(Vorgang item)
        {
            _databaseService.RunInContext((sqlite) =>
            {
                sqlite.Update(item);
            }, nameof(UpdateVorgang));
        }


        public IList<Personal> GetMasterDataPersonal()
        {
            return _databaseService.RunInContext((sqlite) =>
            {
                return sqlite.Query<Personal>("SELECT * FROM Personal");
            }, nameof(GetMasterDataPersonal));
        }

        public void UpdatePersonal(Personal item)
        {
            _databaseService.RunInContext((sqlite) =>
            {
                sqlite.Update(item);
            }, nameof(UpdatePersonal));
        }



        /// <summary>
        /// false returns only group 1; true returns every other group. The group is compared as the
        /// text '1', unlike the parameterized overload above.
        /// </summary>
        public IList<Lohnart> GetMasterDataLohnarten(bool bAbsenzen)
        {
            return _databaseService.RunInContext((sqlite) =>
            {
                if (bAbsenzen == false)
                    return sqlite.Query<Lohnart>("SELECT * FROM Lohnarten WHERE GRUPPE='1'");
                else
                    return sqlite.Query<Lohnart>("SELECT * FROM Lohnarten WHERE GRUPPE!='1'");
            }, nameof(GetMasterDataLohnarten));
        }

        public void UpdateLohnart(Lohnart item)
        {
            _databaseService.RunInContext((sqlite) =>
            {
                sqlite.Update(item);
            }, nameof(UpdateLohnart));
        }



        public IList<Material> GetMasterDataMaterial()
        {
            return _databaseService.RunInContext((sqlite) =>
            {
                // Rows with null or empty TEXT are left out, so callers only get materials that
                // have a text.
                return sqlite.Table<Material>().Where(next => !string.IsNullOrEmpty(next.TEXT)).ToList();
            }, nameof(GetMasterDataMaterial));
        }

        public void UpdateMaterial(Material item)
        {
            _databaseService.RunInContext((sqlite) =>
            {
                sqlite.Update(item);
            }, nameof(UpdateMaterial));
        }
    }
}
