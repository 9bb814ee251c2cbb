/*
 * Holds one employee's absence entry of a report as an observable list of Lohnart items with the
 * employee number and search name, and serializes only JsonProperty members. It follows the same
 * notify and serialize pattern as the personal entry but keeps no total.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LeistungApp.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RapportDetailPersonalAbsenz : ObservableCollection<RapportDetailPersonalAbsenzLohnart>, INotifyPropertyChanged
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
        /// Reading returns an array copy for JSON. The setter appends the given items to any
        /// already present and ignores null.
        /// </summary>
        [JsonProperty]
        public RapportDetailPersonalAbsenzLohnart[] Lohnarten
        {
            get { return this.ToArray(); }
            set
            {
                if (value != null)
                {
                    foreach(RapportDetailPersonalAbsenzLohnart v in value)
                        this.Add(v);
                }
            }
        }

        [JsonIgnore]
        public ObservableCollection<RapportDetailPersonalAbsenz> PersonalAbsenzenList;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns and notifies only when Equals reports a change, and returns whether it did.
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
            // The local copy keeps the null check and the call on the same delegate, even if a
            // subscriber detaches between them.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
