/*
 * Message payload, named by its Key string, carrying a collection of Personal items.
 */
using System.Collections.ObjectModel;
using LeistungApp.Models;

namespace LeistungApp.Messages
{
    public class RapportPersonalAddMessage
    {
        public const string Key = "RapportPersonalAddMessage";
        public ObservableCollection<Personal> PersonalList { get; set; }
    }
}
