/*
 * Employee master data row in the Personal table, keyed by an auto-numbered Id, with an INR
 * number, a search name, register texts and a temporary flag.
 */
using SQLite;

namespace LeistungApp.Models
{
    [Table("Personal")]
    public class Personal : MasterDataItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int INR { get; set; }
        public string SUCH_NAME { get; set; }
        public string REG_TEXT { get; set; }
        public string REG_TEXT2 { get; set; }
        public string REG_TEXT3 { get; set; }

        public bool IS_TEMP { get; set; }

        public int LSTA_DIR { get; set; }
    }
}
