/*
 * Message payload carrying a collection of Lohnart items; Key names the message for matching
 * subscribers.
 */
using System.Collections.ObjectModel;
using LeistungApp.Models;

namespace LeistungApp.Messages
{
    public class RapportAbsenzenLohnartenAddMessage
    {
        public const string Key = "RapportAbsenzenLohnartenAddMessage";
        public ObservableCollection<Lohnart> Lohnarten { get; set; }
    }
}
