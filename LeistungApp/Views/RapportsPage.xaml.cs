/*
 * Lists reports (Rapport) in one of two modes, open or submitted, and lets the user search them by
 * project description, open them for editing, add, delete and submit them. The constructor fixes
 * the mode, title, icon and the "new" toolbar button. OnAppearing reloads the reports from
 * AppManager.RapportManager into _rapporteList, which the filter, delete and submit handlers then
 * work on. Opening or adding a report opens it in the manager and pushes an edit page. When this
 * page shows again, that open report is closed first and the reload is skipped for that
 * appearance.
 */
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Controllers.TimeRecording;
using LeistungApp.Extentions;
using LeistungApp.Localization;
using LeistungApp.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RapportsPage : ContentPage
    {
        readonly ITimeRecordingService _timeRecordingService;
		readonly ISettingsAdapter _settingsAdapter;

		/// <summary>
		/// Set once in the constructor. It decides which reports are loaded, whether the "new"
		/// button exists and whether cells keep their submit action.
		/// </summary>
		MasterPage.RapportsType _rapportsShowing;

        public RapportsPage(MasterPage.RapportsType rapportsShowing)
        {
            InitializeComponent();
            _timeRecordingService = SeldenorIoC.Container.GetInstance<ITimeRecordingService>();
			_settingsAdapter = SeldenorIoC.Container.GetInstance<ISettingsAdapter>();

            switch (rapportsShowing)
            {
                case MasterPage.RapportsType.Offene:
                    Title = AppResources.Rapporte;
                    IconImageSource = "rapports.png";
                    break;
                case MasterPage.RapportsType.Abgegebene:
                    Title = AppResources.AbgegebeneRapporte;
                    IconImageSource = "commit.png";
                    break;
            }

            // Only Android gets an explicit search bar height of 40.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                searchBarRapporte.HeightRequest = 40;
            }

            // Typing and the search button both re-run the filter with the current text, so the
            // list follows each keystroke.
            searchBarRapporte.TextChanged += (object sender, TextChangedEventArgs e) => FilterRapporte(searchBarRapporte.Text);
            searchBarRapporte.SearchButtonPressed += (object sender, EventArgs e) => FilterRapporte(searchBarRapporte.Text);

            _rapportsShowing = rapportsShowing;
            // Submitted reports can't be created, so only the open list gets the add button.
            if (_rapportsShowing != MasterPage.RapportsType.Abgegebene)
            {
                ToolbarItems.Add(new ToolbarItem(AppResources.Neu, "add.png", () => OnRapportAdd(), ToolbarItemOrder.Primary, 1));
            }
        }

        /// <summary>
        /// Runs as each cell is bound. In the submitted list it removes the first context action
        /// whose localized text equals the submit label. The break is needed because changing
        /// ContextActions inside the foreach would throw on the next iteration.
        /// </summary>
        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            if (_rapportsShowing == MasterPage.RapportsType.Abgegebene)
            {
                ViewCell cell = (ViewCell)sender;
                foreach (MenuItem menu in cell.ContextActions)
                {
                    if (menu.Text.Equals(AppResources.Abgeben))
                    {
                        cell.ContextActions.Remove(menu);
                        break;
                    }
                }
            }

        }



        public void FilterRapporte(string filter)
        {
            lvRapporte.BeginRefresh();
            // Empty or whitespace text shows the full collection again.
            if (string.IsNullOrWhiteSpace(filter))
            {
                lvRapporte.ItemsSource = this._rapporteList;
            }
            else
            {
                // Case-insensitive substring match on PRJDESCR, so "hall" matches "Halle Nord".
                // The result is a plain query, not the observable collection, so later list
                // changes only show after this method runs again.
                lvRapporte.ItemsSource = this._rapporteList.Where(x => x.PRJDESCR.ToString().Contains(filter, StringComparison.OrdinalIgnoreCase));
            }
            lvRapporte.EndRefresh();
        }

        public void OnRapportItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The report is opened in the manager before the edit page is pushed. False here marks
            // an existing report, unlike OnRapportAdd.
            var rapport = (Rapport)e.Item;
            AppManager.RapportManager.OpenRapport(rapport);
            Navigation.PushAsync(new RapportEdit.RapportPage(false));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Closes the report left open by the edit page and returns without reloading on this
            // appearance.
            if (AppManager.RapportManager.EditRapport != null)
            {
                //Schauen, das unabhaengig von allem der EditRapport geschlossen wird.
                AppManager.RapportManager.CloseRapport(AppManager.RapportManager.EditRapport);
                return;
            }

            // A null result from the manager becomes an empty array, so the collection below is
            // always built from a list.
            IList<Rapport> rapportList = AppManager.RapportManager.GetRapports(_rapportsShowing) ?? new Rapport[]
            {

            };
            // A fresh collection replaces the old one each time. Any text left in the search bar
            // is not reapplied here.
            lvRapporte.ItemsSource = this._rapporteList = new System.Collections.ObjectModel.ObservableCollection<Rapport>(rapportList);
        }

        private ObservableCollection<Rapport> _rapporteList = new ObservableCollection<Rapport>();

        /// <summary>
        /// Needs a report as the menu item's CommandParameter and a confirmed dialog. Time
        /// recordings are deleted first, then the local entry, then the stored report. The final
        /// re-filter refreshes a view that may be showing a filtered query.
        /// </summary>
        public async void OnRapportDelete(object sender, EventArgs e)
        {

            MenuItem mi = (MenuItem)sender;
            Rapport rapport = (Rapport)mi.CommandParameter;
            if (rapport == null)
            {
                return;
            }
            var response = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(new Acr.UserDialogs.ConfirmConfig()
            .SetOkText(AppResources.OK)
            .SetCancelText(AppResources.Abbrechen)
            .SetMessage(AppResources.QRapportLoeschenWarn)
            .SetTitle(AppResources.QRapportLoeschen));
            if (!response)
            {
                return;
            }
            //Delete Time recordings
            _timeRecordingService.DeleteAll(rapport);
            _rapporteList.Remove(rapport);
            AppManager.RapportManager.DeleteRapport(rapport);

            FilterRapporte(searchBarRapporte.Text);
        }

        public async void OnRapportCommit(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            Rapport rapport = (Rapport)mi.CommandParameter;

            // The overlap check runs only when time reporting applies to this report. The alert
            // reads Start.Value and End.Value of the overlapping entry.
            if (_settingsAdapter.IsTimeReporingAvailable(rapport))
            {
                rapport.DetailsFromJSON();
                var overlap = _timeRecordingService.GetOverlappingEmployeeData(rapport);
                if (overlap != null)
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(new Acr.UserDialogs.AlertConfig() { Message = string.Format(AppResources.RapportsPageDialogEntryErrorOverlapping, overlap.WageTypeTitle, overlap.Start.Value, overlap.End.Value) });
                    return;
                }
            }

            //Check if time recordings are running
            if (_timeRecordingService.GetActiveRecording(rapport) != null)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(new Acr.UserDialogs.AlertConfig() { Message = AppResources.RapportsPageErrorSubmitReportActiveTimeRecording });
                return;
            }

            //Pruefen ob anpassung noetig
            if (rapport.DATUM.Date < DateTime.Now.Date.AddDays(-1 * _settingsAdapter.AllowReporingDaysBack))
            {
                Acr.UserDialogs.AlertConfig ac = new Acr.UserDialogs.AlertConfig();
                ac.SetMessage(AppResources.ErrRapportAbgebenDatum);
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(ac);
                return;
            }

            //Commit rapport
            App.ShowLoading(true, AppResources.RapportWirdAbgegeben);
            var result = await AppManager.RapportManager.CommitRapport(rapport);
            // A null result or missing ValidRapports gives a generic error, and a nonzero
            // StatusCode adds the server message. Otherwise the report is marked submitted, saved
            // and removed locally only if its Id is among ValidRapports.
            if (result == null || result.ValidRapports == null)
            {
                App.ShowLoading(false);
                await DisplayAlert(AppResources.Fehler, AppResources.FehlerBeimAbgebenDerRapporte, AppResources.OK);
            }
            else if (result.StatusCode != 0)
            {
                App.ShowLoading(false);
                await DisplayAlert(AppResources.Fehler, $"{AppResources.FehlerBeimAbgebenDerRapporte}: {result.StatusMessage}", AppResources.OK);
            }
            else
            {
                if (result.ValidRapports.Contains(rapport.Id))
                {
                    rapport.ABGEGEBEN = true;
                    AppManager.RapportManager.SaveRapport(rapport, false);
                    _rapporteList.Remove(rapport);
                }
                FilterRapporte(searchBarRapporte.Text);
                App.ShowLoading(false);

            }


        }

        public void OnRapportAdd()
        {
            // The new report, dated now, goes to the top of the local list and into the manager
            // before it is opened. True tells the edit page it is new.
            var newRapport = new Rapport() { DATUM = DateTime.Now };
            _rapporteList.Insert(0, newRapport);
            AppManager.RapportManager.AddRapport(newRapport);
            lvRapporte.SelectedItem = newRapport;
            AppManager.RapportManager.OpenRapport(newRapport);
            Navigation.PushAsync(new RapportEdit.RapportPage(true));
        }

        void OnButtonClicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// On Android the base handler runs but true is returned, so the back press counts as
        /// handled. On other platforms, or if that call throws, the base result is returned.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                if (Device.RuntimePlatform.Equals(Device.Android))
                {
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
