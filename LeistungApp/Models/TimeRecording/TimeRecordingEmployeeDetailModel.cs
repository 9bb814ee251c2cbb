/*
 * Stores one recorded time span of an employee for a report, together with the wage type it was
 * booked under, as a row in a SQLite table.
 */
using SQLite;
using System;

namespace LeistungApp.Models.TimeRecording
{
    [Table("TimeRecordingEmployeeDetail_dev03")]
    public class TimeRecordingEmployeeDetailModel
    {
        [PrimaryKey, AutoIncrement]
        [Column("_id")]
        public int Id { get; set; }

        [Column("ReportId")]
        public int ReportId { get; set; }

        [Column("TimeRecordingId")]
        public int? TimeRecordingId { get; set; }

        [Column("WageTypeLsta")]
        public int WageType { get; set; }

        [Column("WageTypeTitle")]
        public string WageTypeTitle { get; set; }

        [Column("WageTypeLstaGroup")]
        public int WageTypeGroup { get; set; }

        [Column("EmployeeInr")]
        public int EmployeeInr { get; set; }

        /// <summary>
        /// Start and End may be null here, but converting a row to the web service model requires
        /// both.
        /// </summary>
        [Column("Start")]
        public DateTime? Start { get; set; }

        [Column("End")]
        public DateTime? End { get; set; }
    }
}
