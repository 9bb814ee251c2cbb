/*
 * Bindable item with a date, a flag and a total; only TOTAL_STUNDEN goes through the base class's
 * SetProperty.
 */
using System;
using QuareVio.Lib;

namespace LeistungApp.Models.Report
{
    public class ReportTagesuebersichtItem : ViewModelBase
    {
        private Double _TOTAL_STUNDEN;

        public DateTime DATUM { get; set; }

        public Boolean OHNE_ABGEGEBENE { get; set; }

        public Double TOTAL_STUNDEN
        {
            get { return _TOTAL_STUNDEN; }
            set { SetProperty(ref _TOTAL_STUNDEN, value); }
        }
    }
}
