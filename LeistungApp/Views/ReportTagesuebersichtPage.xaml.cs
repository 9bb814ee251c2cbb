/*
 * Shows a per-person daily summary of reports for a chosen date. ReloadPersonal loads the reports,
 * only open ones when the toggle is set, and lists each person found in them once. Tapping a
 * person makes ReloadPersonalDetailData add up that person's quantities from all loaded reports
 * into rows, and sum the productive hours. The two methods share _oRapportList, so the detail rows
 * always come from the reports of the last reload. The results reach the view through
 * _oReportItem, which is bound to the grid and the total label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LeistungApp.Controllers;
using LeistungApp.Models;
using LeistungApp.Models.Report;

namespace LeistungApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportTagesuebersichtPage : ContentPage
    {
        /// <summary>
        /// Reports from the last ReloadPersonal. A null result is replaced by an empty array, so
        /// the detail loop can read it without a null check.
        /// </summary>
        IList<Rapport> _oRapportList = null;
        /// <summary>
        /// Holds the date, the open-only flag and the total hours, and is the binding context of
        /// the grid and the total label.
        /// </summary>
        ReportTagesuebersichtItem _oReportItem = null;

        public ReportTagesuebersichtPage()
        {
            InitializeComponent();

            Title = Localization.AppResources.Tagesuebersicht;
            IconImageSource = "tagesuebersicht.png";

            _oReportItem = new ReportTagesuebersichtItem();
            // Only the date part is kept, so the first load asks for today at midnight.
            _oReportItem.DATUM = DateTime.Now.Date;

            grid.BackgroundColor = LayoutManager.LightSeldenorBlue;
            gridFooter.BackgroundColor = LayoutManager.LightSeldenorBlue;

            grid.BindingContext = _oReportItem;

            ReloadPersonal(_oReportItem.DATUM);
            lblTotalStunden.BindingContext = _oReportItem;
        }

        public void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            // Passes the date from the event, so the reload uses the date that was just picked.
            ReloadPersonal(e.NewDate);
        }

        public void OnOhneAbgegebenToggled(object sender, ToggledEventArgs e)
        {
            // Keeps the current date and reloads. ReloadPersonal reads OHNE_ABGEGEBENE to pick the
            // report type.
            ReloadPersonal(_oReportItem.DATUM);
        }

        public void OnPersonalItemTapped(object sender, ItemTappedEventArgs e)
        {
            // If nothing is selected, the cast yields null, and ReloadPersonalDetailData then
            // clears the rows and sets the total to 0.
            Personal oPersonal = (Personal)lvPersonal.SelectedItem;
            ReloadPersonalDetailData(oPersonal);
        }

        public void OnPersonalDetailDataItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clears the selection, so the tapped detail row does not stay highlighted.
            lvPersonalDetailData.SelectedItem = null;
        }

        public void ReloadPersonal(DateTime selectedDate)
        {
            MasterPage.RapportsType eRapportsType = MasterPage.RapportsType.Undefined;
            // When the flag is off, the type stays Undefined.
            if (_oReportItem.OHNE_ABGEGEBENE) eRapportsType = MasterPage.RapportsType.Offene;
            _oRapportList = AppManager.RapportManager.GetRapports(eRapportsType, selectedDate);
            if (_oRapportList == null) _oRapportList = new Rapport[] { };

            List<Personal> olPersonal = new List<Personal>();
            foreach (Rapport oRapport in _oRapportList)
            {
                // Called on each report before its Details is read, here and in
                // ReloadPersonalDetailData.
                AppManager.RapportManager.OpenRapportTemp(oRapport);

                foreach (RapportDetailPersonal oRapportPersonal in oRapport.Details.PersonalList)
                {
                    // Removes duplicates by INR. A person found in three reports is listed once,
                    // with the SUCH_NAME from the first report that names them.
                    if (olPersonal.Find(x => (x.INR == oRapportPersonal.INR)) == null)
                    {
                        Personal oPersonal = new Personal();
                        oPersonal.INR = oRapportPersonal.INR;
                        oPersonal.SUCH_NAME = oRapportPersonal.SUCH_NAME;
                        olPersonal.Add(oPersonal);
                    }
                }
            }

            // Orders the people by INR, whatever order the reports came in.
            olPersonal.Sort((x, y) => x.INR.CompareTo(y.INR));
            lvPersonal.ItemsSource = olPersonal;

            // Any selection refers to the old list, so the detail rows and the total are reset.
            ReloadPersonalDetailData(null);
        }

        public void ReloadPersonalDetailData(Personal oPersonal)
        {
            List<ReportTagesuebersichtDetailData> olDetailData = new List<ReportTagesuebersichtDetailData>();
            // A null person yields an empty list and a total of 0, with no report scan.
            if (oPersonal == null)
            {
                lvPersonalDetailData.ItemsSource = olDetailData;
                _oReportItem.TOTAL_STUNDEN = 0;

                return;
            }

            foreach (Rapport oRapport in _oRapportList)
            {
                AppManager.RapportManager.OpenRapportTemp(oRapport);

                foreach (RapportDetailPersonal oRapportPersonal in oRapport.Details.PersonalList)
                {
                    if (oRapportPersonal.INR == oPersonal.INR)
                    {
                        foreach (RapportDetailPersonalVorgang oRapportPersonalVorgang in oRapportPersonal.Vorgaenge)
                        {
                            // Entries with a zero quantity are skipped, so they never create an
                            // empty row.
                            if (oRapportPersonalVorgang.MENGE != 0)
                            {
                                // Work rows are keyed by LSTA, order number and unit. For example,
                                // 3 and 2 booked in two reports under the same key give one row
                                // with MENGE 5. PRJDESCR comes from the first matching report.
                                ReportTagesuebersichtDetailData oDetailData = olDetailData.Find(x => ((x.LSTA == oRapportPersonalVorgang.LSTA) && (x.AUFTR_NR == oRapport.AUFTR_NR) && (x.LSTA_EH == oRapportPersonalVorgang.LSTA_EH)));
                                if (oDetailData == null)
                                {
                                    oDetailData = new ReportTagesuebersichtDetailData();
                                    oDetailData.LSTA = oRapportPersonalVorgang.LSTA;
                                    oDetailData.AUFTR_NR = oRapport.AUFTR_NR;
                                    oDetailData.PRJDESCR = oRapport.PRJDESCR;
                                    oDetailData.LSTA_EH = oRapportPersonalVorgang.LSTA_EH;
                                    oDetailData.MENGE = 0;

                                    olDetailData.Add(oDetailData);
                                }

                                oDetailData.MENGE += oRapportPersonalVorgang.MENGE;
                            }
                        }
                    }
                }

                foreach (RapportDetailPersonalAbsenz oRapportPersonalAbsenz in oRapport.Details.PersonalAbsenzenList)
                {
                    if (oRapportPersonalAbsenz.INR == oPersonal.INR)
                    {
                        foreach (Models.RapportDetailPersonalAbsenzLohnart oRapportPersonalAbsenzLohnart in oRapportPersonalAbsenz.Lohnarten)
                        {
                            if (oRapportPersonalAbsenzLohnart.MENGE != 0)
                            {
                                // Absences are keyed by LSTA and unit among the rows with no
                                // order, so the same absence type from several reports adds up to
                                // one such row. Its description comes from LSTA_BEZ.
                                ReportTagesuebersichtDetailData oDetailData = olDetailData.Find(x => ((x.LSTA == oRapportPersonalAbsenzLohnart.LSTA) && (x.AUFTR_NR == null) && (x.LSTA_EH == oRapportPersonalAbsenzLohnart.LSTA_EH)));
                                if (oDetailData == null)
                                {
                                    oDetailData = new ReportTagesuebersichtDetailData();
                                    oDetailData.LSTA = oRapportPersonalAbsenzLohnart.LSTA;
                                    oDetailData.AUFTR_NR = null;
                                    oDetailData.PRJDESCR = oRapportPersonalAbsenzLohnart.LSTA_BEZ;
                                    oDetailData.LSTA_EH = oRapportPersonalAbsenzLohnart.LSTA_EH;
                                    oDetailData.MENGE = 0;

                                    olDetailData.Add(oDetailData);
                                }

                                oDetailData.MENGE += oRapportPersonalAbsenzLohnart.MENGE;
                            }
                        }
                    }
                }
            }

            // The rows from work and absences are ordered together by LSTA.
            olDetailData.Sort((x, y) => x.LSTA.CompareTo(y.LSTA));
            lvPersonalDetailData.ItemsSource = olDetailData;

            /*
             * TOTAL PRODUKTIVE STUNDEN
             */
            IList<Lohnart> olLohnarten = AppManager.MasterDataManager.GetMasterDataLohnarten(MasterPage.RapportsNormalType.Arbeitsrapporte);
            // If no wage types come back, TOTAL_STUNDEN is not reset and keeps its previous value.
            if (olLohnarten != null)
            {
                _oReportItem.TOTAL_STUNDEN = 0;
                foreach (ReportTagesuebersichtDetailData oDetailData in olDetailData)
                {
                    // Only rows whose LSTA is among the work-report wage types count toward the
                    // total. For example, with rows of 5 and 3 where only the first LSTA is
                    // listed, the total is 5.
                    Lohnart oLohnart = olLohnarten.FirstOrDefault(x => (x.LSTA == oDetailData.LSTA));
                    if (oLohnart != null)
                    {
                        _oReportItem.TOTAL_STUNDEN += oDetailData.MENGE;
                    }
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // On Android the base handler is called, but true is returned, which consumes the
                // press so the hardware back button does not leave the page. Other platforms
                // return the base result. An exception in this block falls through to that same
                // base call.
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    /*
                     * SELDENOR-234 kein native Backbutton auf diesen Pages
                     */
                    base.OnBackButtonPressed();
                    return true;
                }
            }
            catch (Exception)
            {

            }
            return base.OnBackButtonPressed();
        }
    }
}
