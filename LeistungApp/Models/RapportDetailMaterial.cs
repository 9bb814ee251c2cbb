/*
 * Holds one material entry of a report as an observable list of its Vorgang items plus text
 * fields, and writes only the members marked JsonProperty to JSON. The total quantity is not
 * stored. It is summed from the items on each read, so after items change, CalculateMengeTotal
 * must be called for listeners to re-read it. Vorgaenge carries the list contents through
 * serialization.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LeistungApp.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RapportDetailMaterial : ObservableCollection<RapportDetailMaterialVorgang>, INotifyPropertyChanged
    {
        private string _TEXT = "";
        [JsonProperty]
        public string TEXT
        {
            get { return _TEXT; }
            set
            {
                SetProperty(ref _TEXT, value);
            }
        }

        private string _GATTUNG = "";
        [JsonProperty]
        public string GATTUNG
        {
            get { return _GATTUNG; }
            set
            {
                SetProperty(ref _GATTUNG, value);
            }
        }

        private string _EINH = "";
        [JsonProperty]
        public string EINH
        {
            get { return _EINH; }
            set
            {
                SetProperty(ref _EINH, value);
            }
        }

        private string _REG_NR = "";
        [JsonProperty]
        public string REG_NR
        {
            get { return _REG_NR; }
            set
            {
                SetProperty(ref _REG_NR, value);
            }
        }

        private double _MENGE_TOTAL;
        /// <summary>
        /// Only raises the change notification, because the value comes from the getter. Call it
        /// after adding, removing or editing items so bindings pick up the new sum.
        /// </summary>
        public void CalculateMengeTotal()
        {
            OnPropertyChanged("MENGE_TOTAL");
        }

        [JsonProperty]
        public double MENGE_TOTAL
        {
            // Sums MENGE over the current items on every read. For example, items of 2.5 and 1.5
            // give 4.0, and an empty list gives 0.0.
            get
            {
                double m = 0.0;

                for (int i = 0; i < this.Count; i++)
                    m += this[i].MENGE;

                return m;
            }
            // Writes the backing field and notifies only when the value differs from it. The
            // getter above reads the items, not this field.
            set
            {
                SetProperty(ref _MENGE_TOTAL, value);
            }
        }

        /// <summary>
        /// Reading returns an array copy of the items, so changing that array does not change the
        /// list.
        /// </summary>
        [JsonProperty]
        public RapportDetailMaterialVorgang[] Vorgaenge
        {
            get { return this.ToArray(); }
            // Appends to the existing items instead of replacing them, so assigning twice
            // duplicates entries. Null is ignored.
            set
            {
                if (value != null)
                {
                    foreach (RapportDetailMaterialVorgang v in value)
                        this.Add(v);
                }
            }
        }

        [JsonIgnore]
        public ObservableCollection<RapportDetailMaterial> MaterialList;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value, raises PropertyChanged with the caller's property name and returns
        /// true. When Equals finds the value unchanged, it does nothing and returns false.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copies the delegate first so the null check and the call use the same handler list,
            // even if a subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
