/*
 * sqlite-net row of a stored time recording entry, keyed by an auto-incremented id.
 */
using SQLite;
using System;
using Xamarin.Forms.Internals;

namespace LeistungApp.Models.TimeRecording
{
    [Table("TimeRecording_dev03")]
    public class TimeRecordingModel
    {
        [Column("_id"), PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Column("ReportId")]
        public int ReportId { get; set; }

        /// <summary>
        /// Property and column names differ, so renaming the property keeps the stored data, while
        /// changing the Column string changes the schema.
        /// </summary>
        [Column("WageTypeLsta")]
        public int WageType { get; set; }

        [Column("WageTypeTitle")]
        public string WageTypeTitle { get; set; }

        [Column("WageTypeLstaGroup")]
        public int WageTypeGroup { get; set; }

        [Column("Start")]
        public DateTime? Start { get; set; }

        [Column("End")]
        public DateTime? End { get; set; }
    }
}
