/*
 * Master data row for a Vorgang code, with its text and REG_VORG flag, stored in the Vorgaenge
 * table.
 */
using SQLite;

namespace LeistungApp.Models
{
    [Table("Vorgaenge")]
    public class Vorgang : MasterDataItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string NK_CODE { get; set; }
        public string NK_TEXT { get; set; }
        public bool REG_VORG { get; set; }
    }
}
