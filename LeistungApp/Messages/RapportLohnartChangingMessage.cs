/*
 * Message payload, named by Key, carrying one RapportDetailPersonalVorgang item.
 */
using LeistungApp.Models;

namespace LeistungApp.Messages
{
    public class RapportLohnartChangingMessage
    {
        public const string Key = "RapportLohnartChangingMessage";
        public RapportDetailPersonalVorgang Item { get; set; }
    }
}
