/*
 * Message payload, named by its Key string, carrying a collection of Vorgang items.
 */
using System.Collections.ObjectModel;

using LeistungApp.Models;

namespace LeistungApp.Messages
{
    public class RapportVorgaengeAddMessage
    {
        public const string Key = "RapportVorgaengeAddMessage";
        public ObservableCollection<Vorgang> Vorgaenge { get; set; }
    }
}
