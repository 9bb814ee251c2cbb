/*
 * Holds one employee's entry of a report as an observable list of Vorgang items with the employee
 * number and search name, and serializes only JsonProperty members. Unlike the material entry, the
 * total quantity is stored. It must be recomputed through CalculateMengeTotal, which prefers a
 * supplied time sum over the items' own quantities. Setting EmployeeTimeSum triggers that
 * recomputation.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LeistungApp.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RapportDetailPersonal : ObservableCollection<RapportDetailPersonalVorgang>, INotifyPropertyChanged
    {
        private int _INR;
        [JsonProperty]
        public int INR
        {
            get { return _INR; }
            set
            {
                SetProperty(ref _INR, value);
            }
        }

        private string _SUCH_NAME = "";
        [JsonProperty]
        public string SUCH_NAME
        {
            get
            {
                return _SUCH_NAME;
            }
            set
            {
                SetProperty(ref _SUCH_NAME, value);
            }
        }

        /// <summary>
        /// Uses EmployeeTimeSum divided by 60 when it has a value, so 450 gives 7.5. Otherwise it
        /// sums MENGE over the items, which gives 0 for an empty list.
        /// </summary>
        public void CalculateMengeTotal()
        {
            if (EmployeeTimeSum != null)
                MENGE_TOTAL = EmployeeTimeSum.Value/60.0;
            else
                MENGE_TOTAL = this.Sum(x => x.MENGE);
        }

        private double _MENGE_TOTAL;
        /// <summary>
        /// Stored value that JSON reads and writes directly. Adding items does not update it, so
        /// call CalculateMengeTotal after changing the list.
        /// </summary>
        [JsonProperty]
        public double MENGE_TOTAL
        {
            get
            {
                return _MENGE_TOTAL;
            }

            set
            {
                SetProperty(ref _MENGE_TOTAL, value);
            }
        }

        [JsonProperty]
        public RapportDetailPersonalVorgang[] Vorgaenge
        {
            get { return this.ToArray(); }
            // Appends to existing items rather than replacing them, and ignores null.
            set
            {
                if (value != null)
                {
                    foreach(RapportDetailPersonalVorgang v in value)
                        this.Add(v);
                }
            }
        }

        [JsonIgnore]
        public ObservableCollection<RapportDetailPersonal> PersonalList;

        private double? _employeeTimeSum;
        /// <summary>
        /// Not written to JSON, so after deserialization it is null and any recalculation falls
        /// back to the item sum.
        /// </summary>
        [JsonIgnore]
        public double? EmployeeTimeSum
        {
            get { return _employeeTimeSum; }
            set
            {
                SetProperty(ref _employeeTimeSum, value);
                // Runs even when SetProperty found no change, so assigning the same value again
                // still refreshes the total from the current items.
                CalculateMengeTotal();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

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
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
