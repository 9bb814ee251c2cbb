/*
 * Message payload, named by its Key string, carrying a collection of Material items.
 */
using System.Collections.ObjectModel;
using LeistungApp.Models;

namespace LeistungApp.Messages
{
    public class RapportMaterialAddMessage
    {
        public const string Key = "RapportMaterialAddMesage";
        public ObservableCollection<Material> MaterialList { get; set; }
    }
}
