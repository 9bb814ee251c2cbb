/*
 * Plain settable data row without logic; among the numeric fields only AUFTR_NR is nullable.
 */
using System;

namespace LeistungApp.Models.Report
{
    public class ReportTagesuebersichtDetailData
    {
        public Int32 LSTA { get; set; }
        public Int64? AUFTR_NR { get; set; }
        public String PRJDESCR { get; set; }
        public String LSTA_EH { get; set; }
        public Double MENGE { get; set; }
    }
}
