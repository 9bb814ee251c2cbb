/*
 * Message payload carrying a Projekt, named by its Key string.
 */
using LeistungApp.Models;

namespace LeistungApp.Messages
{
    public class ProjektChangedMessage
    {
        public const string Key = "ProjektChangedMessage";
        public Projekt Projekt { get; set; }
    }
}
