using SQLite;

namespace LeistungApp.Models
{
    /// <summary>
    /// Not a MasterDataItem, so projects carry no selection or favourite flags.
    /// </summary>
    [Table("Projekte")]
    public class Projekt
    {
        public long AUFTR_NR { get; set; }
        public string PRJDESCR { get; set; }
        public string PRJID { get; set; }
        /// <summary>
        /// Not auto-incremented, so GUID must be set before the row is inserted.
        /// </summary>
        [PrimaryKey]
        public string GUID { get; set; }
    }
}
