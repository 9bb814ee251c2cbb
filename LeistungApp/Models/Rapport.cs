/*
 * A report row is kept in SQLite together with its details, which live in memory as RapportDetails
 * and are stored as a JSON string in DetailsJSON. DetailsToJSON must run before a save and
 * DetailsFromJSON after a load, since only the string reaches the database. The detail classes are
 * observable line items, and personnel and material entries point back to their parent, so a
 * changed quantity makes that parent recalculate its total. The extension methods set wage types
 * on unbooked entries, attach time recordings for upload and fill in each employee's time sum.
 */
using LeistungApp.Models.TimeRecording;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QuareVio.Lib;
using LeistungApp.Controllers.TimeRecording;
using LeistungApp.Adapters;
using LeistungApp.Models.WebService;

namespace LeistungApp.Models
{
    /// <summary>
    /// Header fields go through SetProperty, while Id and UserId are plain auto-properties.
    /// </summary>
    [Table("Rapports")]
    public class Rapport : ViewModelBase
    {
        private long _AUFTR_NR;
        private string _PRJDESCR = "";
        private DateTime _DATUM;
        private bool _ABGEGEBEN;

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int UserId { get; set; }
        public long AUFTR_NR {
            get { return _AUFTR_NR; }
            set { SetProperty(ref _AUFTR_NR, value); }
        }

        public string PRJDESCR {
            get { return _PRJDESCR; }
            set { SetProperty(ref _PRJDESCR, value); }
        }

        public DateTime DATUM {
            get { return _DATUM; }
            set { SetProperty(ref _DATUM, value); }
        }

        public bool ABGEGEBEN {
            get { return _ABGEGEBEN; }
            set { SetProperty(ref _ABGEGEBEN, value); }
        }

        /// <summary>
        /// Marked Ignore, so SQLite never writes it; its content reaches the database only through
        /// DetailsJSON.
        /// </summary>
        [Ignore]
        public RapportDetails Details { get; set; }

        /// <summary>
        /// Stored as a column but excluded from JSON, so a serialized Rapport carries its details
        /// only once, as the Details object.
        /// </summary>
        [JsonIgnore]
        public string DetailsJSON { get => _detailsJSON; set => SetProperty(ref _detailsJSON, value); }
        private string _detailsJSON = "";

        /// <summary>
        /// Gives every instance, including rows SQLite materializes through this constructor, an
        /// empty Details until DetailsFromJSON replaces it.
        /// </summary>
        public Rapport()
        {
            this.Details = new RapportDetails();
        }


    }

    /// <summary>
    /// Json.NET serializes these public fields under their own names. Because they start out empty,
    /// a JSON text that lacks one of the lists still leaves an empty collection instead of null.
    /// </summary>
    public class RapportDetails
    {
        public ObservableCollection<RapportDetailVorgang> Vorgaenge = new ObservableCollection<RapportDetailVorgang>();

        public ObservableCollection<RapportDetailPersonal> PersonalList = new ObservableCollection<RapportDetailPersonal>();

        public ObservableCollection<RapportDetailPersonalAbsenz> PersonalAbsenzenList = new ObservableCollection<RapportDetailPersonalAbsenz>();

        public ObservableCollection<RapportDetailMaterial> MaterialList = new ObservableCollection<RapportDetailMaterial>();

        /// <summary>
        /// Written under the key Zeit and dropped entirely when null, which is what
        /// SetTimeRecordingDetails sets for empty input.
        /// </summary>
        [JsonProperty("Zeit", NullValueHandling = NullValueHandling.Ignore)]
        public IList<TimeRecordingDetailModel> TimeRecordingList { get; set; }
    }

    public class RapportDetailVorgang : ViewModelBase
    {
        private string _ID = "";
        private string _NK_CODE = "";
        private string _NK_TEXT = "";
        private bool _REG_VORG = false;
        private string _KATEGORIE = "";
        private string _RCODE = "";
        private string _TEXT = "";

        public string ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }
        public string NK_CODE {
            get { return _NK_CODE; }
            set { SetProperty(ref _NK_CODE, value); }
        }
        public string NK_TEXT { 
            get { return _NK_TEXT; }
            set { SetProperty(ref _NK_TEXT, value); }
        }
        public bool REG_VORG { 
            get { return _REG_VORG; }
            set { SetProperty(ref _REG_VORG, value); }
        }
        public string KATEGORIE {
            get { return _KATEGORIE; }
            set { SetProperty(ref _KATEGORIE, value); }
        }
        public string RCODE {
            get { return _RCODE; }
            set { SetProperty(ref _RCODE, value); }
        }
        public string TEXT
        {
            get { return _TEXT; }
            set { SetProperty(ref _TEXT, value); }
        }
    }

    public class RapportDetailPersonalVorgang : ViewModelBase
    {
        private string _ID_VORGANG = "";
        private string _NK_CODE = "";
        private string _NK_TEXT = "";
        private bool _REG_VORG = false;
        private int _LSTA;
        private string _LSTA_EH = "";
        private double _MENGE;

        public string ID_VORGANG {
            get { return _ID_VORGANG; }
            set { SetProperty(ref _ID_VORGANG, value); }
        }

        public string NK_CODE {
            get { return _NK_CODE; }
            set { SetProperty(ref _NK_CODE, value); }
        }

        public string NK_TEXT {
            get { return _NK_TEXT; }
            set { SetProperty(ref _NK_TEXT, value); }
        }

        public bool REG_VORG {
            get { return _REG_VORG; }
            set { SetProperty(ref _REG_VORG, value); }
        }

        public int LSTA {
            get { return _LSTA; }
            set { SetProperty(ref _LSTA, value); }
        }

        public string LSTA_EH {
            get { return _LSTA_EH; }
            set { SetProperty(ref _LSTA_EH, value); }
        }

        /// <summary>
        /// Not set through SetProperty; the setter only stores the value and, when it really
        /// changed and a parent is linked, asks that parent to recompute its total.
        /// </summary>
        public double MENGE {
            get {
                return _MENGE;
            }
            set {
                // Compared before overwriting, so assigning the same quantity again does not
                // trigger a recalculation.
                var changeTotalAmount = _MENGE != value;
                _MENGE = value;
                if (this.Personal != null && changeTotalAmount)
                {
                    this.Personal.CalculateMengeTotal();
                }
            }
        }

        /// <summary>
        /// Excluded from JSON, so after deserialization it is null, and quantity changes update no
        /// total until the link is assigned again.
        /// </summary>
        [JsonIgnore]
        public RapportDetailPersonal Personal { get; set; }
    }

    public class RapportDetailPersonalAbsenzLohnart : ViewModelBase
    {
        private int _LSTA;
        private string _LSTA_BEZ = "";
        private string _LSTA_EH = "";
        private double _MENGE;

        public int LSTA {
            get { return _LSTA; }
            set { SetProperty(ref _LSTA, value); }
        }

        public string LSTA_BEZ {
            get { return _LSTA_BEZ; }
            set { SetProperty(ref _LSTA_BEZ, value); }
        }

        public string LSTA_EH {
            get { return _LSTA_EH; }
            set { SetProperty(ref _LSTA_EH, value); }
        }

        public double MENGE {
            get {
                return _MENGE;
            }
            set {
                _MENGE = value;
            }
        }
    }

    public class RapportDetailMaterialVorgang : ViewModelBase
    {
        private string _ID_VORGANG = "";
        private string _NK_CODE = "";
        private string _NK_TEXT = "";
        private bool _REG_VORG = false;
        private double _MENGE;

        public string ID_VORGANG {
            get { return _ID_VORGANG; }
            set { SetProperty(ref _ID_VORGANG, value); }
        }

        public string NK_CODE {
            get { return _NK_CODE; }
            set { SetProperty(ref _NK_CODE, value); }
        }

        public string NK_TEXT {
            get { return _NK_TEXT; }
            set { SetProperty(ref _NK_TEXT, value); }
        }

        public bool REG_VORG {
            get { return _REG_VORG; }
            set { SetProperty(ref _REG_VORG, value); }
        }

        /// <summary>
        /// Follows the same pattern as the personnel quantity: a real change recomputes the linked
        /// material's total.
        /// </summary>
        public double MENGE {
            get {
                return _MENGE;
            }
            set {
                var changeTotalAmount = _MENGE != value;
                _MENGE = value;
                if (this.Material != null && changeTotalAmount)
                {
                    this.Material.CalculateMengeTotal();
                }
            }
        }

        [JsonIgnore]
        public RapportDetailMaterial Material { get; set; }
    }

    public static class RapportExtensions
    {
        /// <summary>
        /// Applies the given wage type number and unit to every personnel entry whose quantity is
        /// still 0, while entries with a booked quantity keep theirs. A null wage type throws
        /// before anything changes.
        /// </summary>
        public static void SetNewPersonalWageType(this Rapport self, Lohnart wageType)
        {
            if (wageType == null)
            {
                throw new ArgumentNullException(nameof(wageType));
            }
            foreach (var employee in self.Details.PersonalList)
            {
                // Nur Vorgänge ohne Menge werden aktualisiert.
                var vorgaenge = employee.Vorgaenge.Where(x => x.MENGE == 0);
                foreach (var vorgang in vorgaenge)
                {
                    vorgang.LSTA = wageType.LSTA;
                    vorgang.LSTA_EH = wageType.LSTA_EH;
                }
            }
        }

        /// <summary>
        /// Must run before the report is saved, since DetailsJSON is the only stored form of
        /// Details.
        /// </summary>
        public static void DetailsToJSON(this Rapport self)
        {
            self.DetailsJSON = JsonConvert.SerializeObject(self.Details);
        }

        /// <summary>
        /// Transformiert einen JSON String zu einem RapportDetails Objekt.
        /// </summary>
        public static void DetailsFromJSON(this Rapport self)
        {
            string json = self.DetailsJSON;

            // A new report or an empty column yields fresh, empty details instead of a
            // deserialization attempt.
            if (string.IsNullOrEmpty(json))
            {
                self.Details = new RapportDetails();
                return;
            }

            // Replaces Details with a new object, so references held to the old lists no longer
            // track this report.
            self.Details = JsonConvert.DeserializeObject<RapportDetails>(json);
        }

        public static void SetTimeRecordingDetails(this Rapport self, IEnumerable<TimeRecordingEmployeeDetailModel> items)
        {
            // Null or empty input sets the list to null, so the Zeit key is left out of
            // DetailsJSON.
            if (items == null || !items.Any())
            {
                self.Details.TimeRecordingList = null;
                return;
            }

            // The list is built in full before it is assigned, so an item with a missing start or
            // end throws from the converter and leaves the previous list in place.
            self.Details.TimeRecordingList = items
                .Select(next => new TimeRecordingDetailModel(next))
                .ToList();
        }

        /// <summary>
        /// Fills EmployeeTimeSum for every employee from the time recording service, or clears it
        /// when the settings say time recording is unavailable for this report.
        /// </summary>
        public static void UpdateTotalEmployeeTime(
            this Rapport self,
            ITimeRecordingService timeRecordingService,
            ISettingsAdapter settingsAdapter)
        {
            var employeeList = self.Details.PersonalList;
            // Checked once per call, so all employees of the report follow the same decision.
            bool isTimeRecordingAvailable = settingsAdapter.IsTimeReporingAvailable(self);
            foreach (var employee in employeeList)
            {
                if (isTimeRecordingAvailable)
                {
                    employee.EmployeeTimeSum = timeRecordingService.GetEmployeeTimeSum(self, employee);
                }
                else
                {
                    // Clearing overwrites any sum left from an earlier call after availability has
                    // changed.
                    employee.EmployeeTimeSum = null;
                }
            }
        }
    }
}
