/*
 * Material master data row in the Material table, with its text, unit price and further
 * descriptive columns and an auto-numbered key.
 */
using SQLite;

namespace LeistungApp.Models
{
    [Table("Material")]
    public class Material : MasterDataItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string TEXT { get; set; }
        public string GATTUNG { get; set; }
        public string EINH { get; set; }
        public double EINHPR { get; set; }
        public string REG_NR { get; set; }
    }
}
