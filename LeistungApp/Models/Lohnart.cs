/*
 * Maps rows of the Lohnarten table, each a wage type with a number, label, unit and group, and
 * adds an extension that reads the group to tell pause wage types apart.
 */
using SQLite;

namespace LeistungApp.Models
{
    [Table("Lohnarten")]
    public class Lohnart : MasterDataItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int LSTA { get; set; }
        public string LSTA_BEZ { get; set; }
        public string LSTA_EH { get; set; }
        public int GRUPPE { get; set; }
    }

    public static class LohnartExtensions
    {
        /// <summary>
        /// Returns if this wage type is a pause wage type.
        /// </summary>
        public static bool IsPauseWageType(this Lohnart lohnart)
        {
            if (lohnart == null)
            {
                throw new System.ArgumentNullException(nameof(lohnart));
            }
            // Group 5 alone marks a pause wage type.
            return lohnart.GRUPPE == 5;
        }
    }
}
