/*
 * Manages Rapport records for the signed-in user: it loads them from SQLite by submission state
 * and day, creates them prefilled with favorite Vorgaenge, Personal, Lohnarten and Material, edits
 * them in memory and commits them to the web service. A rapport's Details object is serialized to
 * JSON before insert or update and deserialized on open or commit. OpenRapport sets EditRapport
 * and subscribes to MessagingCenter messages that change it, and CloseRapport saves, clears it and
 * unsubscribes, so the two are called as a pair. Details form a grid: each Personal and Material
 * entry holds one row per Vorgang, linked by the Vorgang's generated ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LeistungApp.Models;
using LeistungApp.Controllers.Database;
using LeistungApp.Views.MasterPage;
using SQLite;
using Xamarin.Forms;
using LeistungApp.Messages;
using System.Threading.Tasks;
using LeistungApp.Models.WebService;
using Newtonsoft.Json;
using LeistungApp.Controllers.UserAuth;
using LeistungApp.Controllers.TimeRecording;

namespace LeistungApp.Controllers
{
    /// <summary>
    /// Holds no rapport data of its own beyond the one currently open for editing; all persistence
    /// goes through the database service and all user scoping through the current user's Id.
    /// </summary>
    public class RapportManager
    {
        private readonly ITimeRecordingService _timeRecordingService;
        private readonly IDatabaseService _databaseService;
        private readonly IUserAuthService _userAuthService;
        private readonly IRestService _restService;

        /// <summary>
        /// The rapport that the message handlers registered in OpenRapport modify; null after
        /// CloseRapport, and the handlers read it when a message arrives, not when they were
        /// subscribed.
        /// </summary>
        private Rapport _editRapport;
        public Rapport EditRapport { get => _editRapport; set => _editRapport = value; }

        public RapportManager(IUserAuthService userAuthService, IRestService restService, ITimeRecordingService timeRecordingService, IDatabaseService databaseService)
        {
            _userAuthService = userAuthService;
            _restService = restService;
            _timeRecordingService = timeRecordingService;
            _databaseService = databaseService;
        }

        /// <summary>
        /// Returns the current user's rapports, newest DATUM first, filtered by submission state:
        /// Offene includes rows where ABGEGEBEN is 0 or NULL, Abgegebene only 1, Undefined all. Any
        /// other RapportsType value yields an empty list.
        /// </summary>
        public IList<Rapport> GetRapports(RapportsType t)
        {
            return _databaseService.RunInContext(sqlite =>
            {
                var lResult = new List<Rapport>();

                var iUserId = _userAuthService.CurrentUser.Id;

                // An empty Rapports table short-circuits to the empty list without running a
                // filtered query.
                if (sqlite.Table<Rapport>().Count() > 0)
                {
                    if (t == RapportsType.Offene)
                        lResult = sqlite.Query<Rapport>("SELECT * FROM Rapports WHERE UserId=? AND (ABGEGEBEN=0 OR ABGEGEBEN IS NULL) ORDER BY DATUM DESC", iUserId).ToList();
                    else if (t == RapportsType.Abgegebene)
                        lResult = sqlite.Query<Rapport>("SELECT * FROM Rapports WHERE UserId=? AND ABGEGEBEN=1 ORDER BY DATUM DESC", iUserId).ToList();
                    else if (t == RapportsType.Undefined)
                        lResult = sqlite.Query<Rapport>("SELECT * FROM Rapports WHERE UserId=? ORDER BY DATUM DESC", iUserId).ToList();
                }

                return lResult;
            }, "GetRapports");
        }

        /// <summary>
        /// Same filter as the overload above but limited to one day and without ordering. The range
        /// runs from d.Ticks to one tick before the next day, so the query compares against tick
        /// values and relies on DATUM being stored as ticks; with d at midnight of a day, every
        /// time of that day up to 23:59:59.9999999 matches, while a d with a time part shifts the
        /// window to start at that time.
        /// </summary>
        public IList<Rapport> GetRapports(RapportsType t, DateTime d)
        {
            return _databaseService.RunInContext(sqlite =>
            {
                var lResult = new List<Rapport>();
                var iUserId = _userAuthService.CurrentUser.Id;

                if (t == RapportsType.Offene)
                    lResult = sqlite.Query<Rapport>("SELECT * FROM Rapports WHERE UserId=? AND (ABGEGEBEN=0 OR ABGEGEBEN IS NULL) AND DATUM>=? AND DATUM<=?", iUserId, d.Ticks, d.AddDays(1).Ticks - 1).ToList();
                else if (t == RapportsType.Abgegebene)
                    lResult = sqlite.Query<Rapport>("SELECT * FROM Rapports WHERE UserId=? AND ABGEGEBEN=1 AND DATUM>=? AND DATUM<=?", iUserId, d.Ticks, d.AddDays(1).Ticks - 1).ToList();
                else if (t == RapportsType.Undefined)
                    lResult = sqlite.Query<Rapport>("SELECT * FROM Rapports WHERE UserId=? AND DATUM>=? AND DATUM<=?", iUserId, d.Ticks, d.AddDays(1).Ticks - 1).ToList();

                return lResult;
            }, "GetRapports");
        }

        /// <summary>
        /// Favorites are added before DetailsToJSON so that the serialized details stored by Insert
        /// already contain them; the UserId is stamped here, so a caller's value is overwritten.
        /// </summary>
        public void AddRapport(Rapport item)
        {
            _databaseService.RunInContext(sqlite =>
            {
                AddFavoritesToRapport(sqlite, item);
                item.DetailsToJSON();
                item.UserId = _userAuthService.CurrentUser.Id;
                sqlite.Insert(item);
            }, "AddRapport");
        }

        /// <summary>
        /// Order matters: Vorgaenge go in first, so the Personal and Material added afterwards each
        /// get one row per favorite Vorgang, and Personal goes in before Lohnarten, because
        /// Lohnarten are only attached to the absence rows that the Personal step creates.
        /// </summary>
        private void AddFavoritesToRapport(SQLiteConnection sqlite, Rapport item)
        {
            var lVorgaenge = sqlite.Query<Vorgang>("SELECT * FROM Vorgaenge WHERE IsFavorit=1");
            var lPersonal = sqlite.Query<Personal>("SELECT * FROM Personal WHERE IsFavorit=1");
            var lLohnarten = sqlite.Query<Lohnart>("SELECT * FROM Lohnarten WHERE IsFavorit=1");
            var lMaterial = sqlite.Query<Material>("SELECT * FROM Material WHERE IsFavorit=1");

            foreach (var v in lVorgaenge)
            {
                this.AddVorgangToRapport(item, v);
            }

            this.OnRapportPersonalAdd(sqlite, item, new ObservableCollection<Personal>(lPersonal));
            this.OnRapportPersonalAbsenzenLohnartenAdd(item, new ObservableCollection<Lohnart>(lLohnarten));
            this.OnRapportMaterialAdd(item, new ObservableCollection<Material>(lMaterial));
        }

        /// <summary>
        /// Deletes by the item's primary key; nothing else in this class is cleared, so deleting
        /// the rapport held in EditRapport leaves it set.
        /// </summary>
        public void DeleteRapport(Rapport item)
        {
            _databaseService.RunInContext(sqlite =>
            {
                sqlite.Delete(item);
            }, "DeleteRapport");
        }

        /// <summary>
        /// Writes all mapped columns, including the Details JSON as it was last serialized, not the
        /// in-memory Details object.
        /// </summary>
        private void UpdateRapport(SQLiteConnection sqlite, Rapport item)
        {
            sqlite.Update(item);
        }

        /// <summary>
        /// Deserializes the details, restores the links from each detail entry back to its list and
        /// from each Vorgang row to its owner, and then subscribes to the editing messages. It is
        /// paired with CloseRapport, which removes these subscriptions.
        /// </summary>
        public void OpenRapport(Rapport item)
        {
            this.EditRapport = item;

            this.EditRapport.DetailsFromJSON();

            this.InitDetailsPersonalComplete(EditRapport.Details.PersonalList);
            this.InitDetailsPersonalAbsenzenComplete(EditRapport.Details.PersonalAbsenzenList);
            this.InitDetailsMaterialComplete(EditRapport.Details.MaterialList);

            // Subscribe on message
            MessagingCenter.Subscribe<ProjektChangedMessage>(this, "ProjektChangedMessage", (msg) =>
            {
                this.OnRapportProjektChanged(EditRapport, msg.Projekt);
            });

            MessagingCenter.Subscribe<RapportVorgaengeAddMessage>(this, "RapportVorgaengeAddMessage", (msg) =>
            {
                // Adding Vorgaenge needs a database connection to look up each person's default
                // Lohnart, so it runs inside RunInContext.
                _databaseService.RunInContext(sqlite => { this.OnRapportVorgaengeAdd(sqlite, EditRapport, msg.Vorgaenge); }, "OpenRapport");
            });

            MessagingCenter.Subscribe<RapportPersonalAddMessage>(this, "RapportPersonalAddMessage", (msg) =>
            {
                _databaseService.RunInContext(sqlite => { this.OnRapportPersonalAdd(sqlite, EditRapport, msg.PersonalList); }, "OpenRapport");
            });

            MessagingCenter.Subscribe<RapportAbsenzenLohnartenAddMessage>(this, "RapportAbsenzenLohnartenAddMessage", (msg) =>
            {
                this.OnRapportPersonalAbsenzenLohnartenAdd(EditRapport, msg.Lohnarten);
            });

            // The message key must match the one in CloseRapport character for character, or that
            // subscription stays active.
            MessagingCenter.Subscribe<RapportMaterialAddMessage>(this, "RapportMaterialAddMesage", (msg) =>
            {
                this.OnRapportMaterialAdd(EditRapport, msg.MaterialList);
            });
        }

        /// <summary>
        /// Prepares a rapport for reading the same way OpenRapport does, but without making it the
        /// edited rapport or subscribing to messages.
        /// </summary>
        public void OpenRapportTemp(Rapport item)
        {
            item.DetailsFromJSON();

            this.InitDetailsPersonalComplete(item.Details.PersonalList);
            this.InitDetailsPersonalAbsenzenComplete(item.Details.PersonalAbsenzenList);
            this.InitDetailsMaterialComplete(item.Details.MaterialList);
        }

        private void InitDetailsPersonalComplete(ObservableCollection<RapportDetailPersonal> items)
        {
            foreach (var i in items)
            {
                this.InitDetailsPersonalComplete(items, i);
            }
        }

        /// <summary>
        /// Sets the parent list on one person entry and points each of its Vorgang rows back at
        /// that entry.
        /// </summary>
        private void InitDetailsPersonalComplete(ObservableCollection<RapportDetailPersonal> items, RapportDetailPersonal item)
        {
            item.PersonalList = items;

            foreach (var vorgang in item.Vorgaenge)
            {
                vorgang.Personal = item;
            }
        }

        private void InitDetailsPersonalAbsenzenComplete(ObservableCollection<RapportDetailPersonalAbsenz> items)
        {
            foreach (var i in items)
            {
                i.PersonalAbsenzenList = items;
            }
        }

        private void InitDetailsMaterialComplete(ObservableCollection<RapportDetailMaterial> items)
        {
            foreach (var i in items)
            {
                this.InitDetailsMaterialComplete(items, i);
            }
        }

        /// <summary>
        /// The Material counterpart of the Personal linking: the entry gets its parent list and
        /// each Vorgang row gets the entry as its Material.
        /// </summary>
        private void InitDetailsMaterialComplete(ObservableCollection<RapportDetailMaterial> items, RapportDetailMaterial item)
        {
            item.MaterialList = items;

            foreach (var vorgang in item.Vorgaenge)
            {
                vorgang.Material = item;
            }
        }

        /// <summary>
        /// With bDetailsToJSON false, only the rapport's own fields and the previously serialized
        /// JSON are written, so in-memory detail changes since the last DetailsToJSON are not
        /// saved.
        /// </summary>
        public void SaveRapport(Rapport item, bool bDetailsToJSON)
        {
            if (bDetailsToJSON)
            {
                item.DetailsToJSON();
            }

            _databaseService.RunInContext(sqlite => { this.UpdateRapport(sqlite, item); }, "SaveRapport");
        }

        /// <summary>
        /// Saves with serialization first so that all edits made through the messages are persisted
        /// before EditRapport is cleared.
        /// </summary>
        public void CloseRapport(Rapport item)
        {
            this.SaveRapport(item, true);
            this.EditRapport = null;

            // Unsubscribe on message
            MessagingCenter.Unsubscribe<ProjektChangedMessage>(this, "ProjektChangedMessage");
            MessagingCenter.Unsubscribe<RapportVorgaengeAddMessage>(this, "RapportVorgaengeAddMessage");
            MessagingCenter.Unsubscribe<RapportPersonalAddMessage>(this, "RapportPersonalAddMessage");
            MessagingCenter.Unsubscribe<RapportAbsenzenLohnartenAddMessage>(this, "RapportAbsenzenLohnartenAddMessage");
            MessagingCenter.Unsubscribe<RapportMaterialAddMessage>(this, "RapportMaterialAddMesage");
        }

        /// <summary>
        /// Removes only the first absence entry whose INR matches the person; the person's entry in
        /// PersonalList and its Vorgang rows stay untouched. Null arguments are ignored.
        /// </summary>
        public void DeleteRapportPersonal(Rapport item, RapportDetailPersonal personal)
        {
            if (item == null || personal == null)
                return;

            var personalAbsenz = item.Details.PersonalAbsenzenList.FirstOrDefault(x => x.INR == personal.INR);
            if (personalAbsenz != null)
                item.Details.PersonalAbsenzenList.Remove(personalAbsenz);
        }

        #region Helper Methods
        /// <summary>
        /// Copies only the order number and description; the Projekt object itself is not kept on
        /// the rapport.
        /// </summary>
        private void OnRapportProjektChanged(Rapport item, Projekt newProjekt)
        {
            item.AUFTR_NR = newProjekt.AUFTR_NR;
            item.PRJDESCR = newProjekt.PRJDESCR;
        }


        /// <summary>
        /// For each new Vorgang, adds a detail and then appends a matching row to every existing
        /// person and material entry, so the grid stays complete. A person's default Lohnart comes
        /// from the Personal table by INR; if that lookup does not return exactly one row, the row
        /// gets LSTA 0 and an empty unit.
        /// </summary>
        private void OnRapportVorgaengeAdd(SQLiteConnection sqlite, Rapport item, ObservableCollection<Vorgang> lVorgaenge)
        {
            foreach (var vorgang in lVorgaenge)
            {
                var detailVorgang = this.AddVorgangToRapport(item, vorgang);

                foreach (var personal in item.Details.PersonalList)
                {
                    var lPersonal = sqlite.Query<Personal>("SELECT * FROM Personal WHERE INR=?", personal.INR);

                    Personal personalItem = null;
                    if (lPersonal.Count == 1)
                    {
                        personalItem = lPersonal[0];
                    }

                    int iLSTA = 0;
                    string sLSTA_EH = string.Empty;
                    if (personalItem != null)
                    {
                        this.FillPersonalStandardLSTA(sqlite, personalItem, out iLSTA, out sLSTA_EH);
                    }

                    personal.Add(new RapportDetailPersonalVorgang
                    {
                        ID_VORGANG = detailVorgang.ID,
                        NK_CODE = detailVorgang.NK_CODE,
                        NK_TEXT = detailVorgang.NK_TEXT,
                        REG_VORG = detailVorgang.REG_VORG,
                        Personal = personal,
                        LSTA = iLSTA,
                        LSTA_EH = sLSTA_EH
                    });
                }

                foreach (var material in item.Details.MaterialList)
                {
                    material.Add(new RapportDetailMaterialVorgang
                    {
                        ID_VORGANG = detailVorgang.ID,
                        NK_CODE = detailVorgang.NK_CODE,
                        NK_TEXT = detailVorgang.NK_TEXT,
                        REG_VORG = detailVorgang.REG_VORG,
                        Material = material,
                    });
                }
            }
        }

        /// <summary>
        /// Removes the Vorgang and, by matching ID_VORGANG against its generated ID, the first
        /// linked row of every person and material entry, recalculating each affected total. A null
        /// Vorgang does nothing.
        /// </summary>
        public void OnRapportVorgangDelete(Rapport item, RapportDetailVorgang rappVorgang)
        {
            if (rappVorgang == null)
                return;

            item.Details.Vorgaenge.Remove(rappVorgang);


            foreach (var personal in item.Details.PersonalList)
            {
                var personalVorgang = personal.Vorgaenge.FirstOrDefault(v => v.ID_VORGANG == rappVorgang.ID);
                if (personalVorgang != null)
                {
                    personal.Remove(personalVorgang);
                    personal.CalculateMengeTotal();
                }
            }

            foreach (var material in item.Details.MaterialList)
            {
                var materialVorgang = material.Vorgaenge.FirstOrDefault(v => v.ID_VORGANG == rappVorgang.ID);
                if (materialVorgang != null)
                {
                    material.Remove(materialVorgang);
                    material.CalculateMengeTotal();
                }
            }
        }

        /// <summary>
        /// Each person gets one row per existing Vorgang with MENGE 0 and the person's default
        /// Lohnart, plus an absence entry. Persons whose INR is already present are not filtered
        /// out, so they appear twice.
        /// </summary>
        private void OnRapportPersonalAdd(SQLiteConnection sqlite, Rapport item, ObservableCollection<Personal> lPersonal)
        {
            foreach (var personal in lPersonal)
            {
                var detailPersonal = new RapportDetailPersonal { INR = personal.INR, SUCH_NAME = personal.SUCH_NAME };

                int iLSTA = 0;
                string sLSTA_EH = string.Empty;
                this.FillPersonalStandardLSTA(sqlite, personal, out iLSTA, out sLSTA_EH);

                foreach (var vorgang in item.Details.Vorgaenge)
                {
                    var detailVorgang = new RapportDetailPersonalVorgang
                    {
                        ID_VORGANG = vorgang.ID,
                        LSTA = iLSTA,
                        LSTA_EH = sLSTA_EH,
                        MENGE = 0,
                        NK_CODE = vorgang.NK_CODE,
                        NK_TEXT = vorgang.NK_TEXT,
                        REG_VORG = vorgang.REG_VORG
                    };

                    detailPersonal.Add(detailVorgang);
                }

                item.Details.PersonalList.Add(detailPersonal);

                InitDetailsPersonalComplete(item.Details.PersonalList, detailPersonal);


                // The new absence entry copies the Lohnart columns of the first existing absence
                // entry with MENGE 0, so all persons share the same columns; for example, if the
                // first entry has Lohnarten A and B, the new person gets A and B too. With no
                // existing absence entries it starts without Lohnarten.
                var detailPersonalAbsenze = new RapportDetailPersonalAbsenz { INR = personal.INR, SUCH_NAME = personal.SUCH_NAME, PersonalAbsenzenList = item.Details.PersonalAbsenzenList };

                if (item.Details.PersonalAbsenzenList.Count > 0)
                {
                    var firstItem = item.Details.PersonalAbsenzenList[0];
                    if (firstItem.Lohnarten.Length > 0)
                    {
                        for (int i = 0; i < firstItem.Lohnarten.Length; i++)
                        {
                            var lohnart = firstItem.Lohnarten[i];

                            detailPersonalAbsenze.Add(new RapportDetailPersonalAbsenzLohnart
                            {
                                LSTA = lohnart.LSTA,
                                LSTA_BEZ = lohnart.LSTA_BEZ,
                                LSTA_EH = lohnart.LSTA_EH,
                                MENGE = 0
                            });
                        }
                    }
                }

                item.Details.PersonalAbsenzenList.Add(detailPersonalAbsenze);
            }
        }

        /// <summary>
        /// Mirrors the Personal step for material: one zero-quantity row per existing Vorgang, then
        /// the entry is linked to its list.
        /// </summary>
        private void OnRapportMaterialAdd(Rapport item, ObservableCollection<Material> lMaterial)
        {
            foreach (var material in lMaterial)
            {
                var detailMaterial = new RapportDetailMaterial
                {
                    TEXT = material.TEXT,
                    GATTUNG = material.GATTUNG,
                    EINH = material.EINH,
                    REG_NR = material.REG_NR
                };

                foreach (var vorgang in item.Details.Vorgaenge)
                {
                    var detailVorgang = new RapportDetailMaterialVorgang
                    {
                        ID_VORGANG = vorgang.ID,
                        MENGE = 0,
                        NK_CODE = vorgang.NK_CODE,
                        NK_TEXT = vorgang.NK_TEXT,
                        REG_VORG = vorgang.REG_VORG
                    };

                    detailMaterial.Add(detailVorgang);
                }

                item.Details.MaterialList.Add(detailMaterial);

                InitDetailsMaterialComplete(item.Details.MaterialList, detailMaterial);
            }
        }

        /// <summary>
        /// The new GUID is the only key tying person and material rows to this Vorgang, as
        /// ID_VORGANG, and both deletion and row creation depend on it.
        /// </summary>
        private RapportDetailVorgang AddVorgangToRapport(Rapport item, Vorgang vorgang)
        {
            RapportDetailVorgang detailVorgang = new RapportDetailVorgang
            {
                ID = Guid.NewGuid().ToString(),
                NK_CODE = vorgang.NK_CODE,
                NK_TEXT = vorgang.NK_TEXT,
                REG_VORG = vorgang.REG_VORG,
                KATEGORIE = string.Empty,
                TEXT = string.Empty,
                RCODE = string.Empty
            };

            item.Details.Vorgaenge.Add(detailVorgang);

            return detailVorgang;
        }

        /// <summary>
        /// Adds every Lohnart to every absence entry; for example, 3 Lohnarten and 2 persons give 6
        /// new rows. If there are no absence entries yet, nothing is recorded and the Lohnarten are
        /// not remembered for persons added later.
        /// </summary>
        private void OnRapportPersonalAbsenzenLohnartenAdd(Rapport item, ObservableCollection<Lohnart> lLohnarten)
        {
            foreach (var lohnart in lLohnarten)
            {
                foreach (var personal in item.Details.PersonalAbsenzenList)
                {
                    personal.Add(new RapportDetailPersonalAbsenzLohnart { LSTA = lohnart.LSTA, LSTA_BEZ = lohnart.LSTA_BEZ, LSTA_EH = lohnart.LSTA_EH, MENGE = 0 });
                }
            }
        }
        #endregion

        /// <summary>
        /// Sends a single rapport to the web service with the time recording details attached for
        /// the call only. It deserializes the stored JSON first, so in-memory detail edits not yet
        /// serialized are replaced, and the finally block detaches the details even when the
        /// request throws.
        /// </summary>
        public async Task<SeldenorResponse_ImportLeistungRapports> CommitRapport(Rapport item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            item.DetailsFromJSON();

            item.SetTimeRecordingDetails(_timeRecordingService.GetDetails(item));
            try
            {
                return await _restService.CommitRapports(new List<Rapport> { item });
            }
            finally
            {
                // reset the time recording details to clean the object
                item.SetTimeRecordingDetails(null);
            }
        }

        /// <summary>
        /// Uses the person's LSTA_DIR as the Lohnart number and takes its unit from the first
        /// Lohnart with that number; with no match, the unit is an empty string while the number is
        /// still returned.
        /// </summary>
        private void FillPersonalStandardLSTA(SQLiteConnection sqlite, Personal personalItem, out int iLSTA, out string sLSTA_EH)
        {
            iLSTA = personalItem.LSTA_DIR;
            var lohnart = sqlite.Table<Lohnart>().FirstOrDefault(t => t.LSTA == personalItem.LSTA_DIR);
            if (lohnart != null)
            {
                sLSTA_EH = lohnart.LSTA_EH;
            }
            else
            {
                sLSTA_EH = string.Empty;
            }
        }

        /// <summary>
        /// Builds ten rapports for the current user, numbered 0 to 9, dated today through nine days
        /// ahead, and appends them to the list without saving them.
        /// </summary>
        private void FillTestData(ObservableCollection<Rapport> list)
        {
            var iUserId = _userAuthService.CurrentUser.Id;

            for (int i = 0; i < 10; i++)
            {
                Rapport rap = new Rapport();
                rap.AUFTR_NR = i;
                rap.DATUM = DateTime.Now.AddDays(i);
                rap.PRJDESCR = "Testprojekt " + i.ToString();
                rap.UserId = iUserId;

                list.Add(rap);
            }
        }
    }
}
