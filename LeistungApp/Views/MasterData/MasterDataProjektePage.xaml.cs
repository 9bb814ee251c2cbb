/*
 * Shows the project master data as a searchable list where a tap picks one project. The
 * constructor loads _listProjekte once, and each filter builds a new collection from it. A tap
 * sends the tapped project as a ProjektChangedMessage and returns to the previous page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using LeistungApp.Controllers;
using LeistungApp.Models;
using LeistungApp.Messages;
using LeistungApp.Localization;
using LeistungApp.Extentions;

namespace LeistungApp.Views.MasterData
{
    public partial class MasterDataProjektePage : ContentPage
    {
        /// <summary>
        /// Full unfiltered project list, the only source for filtering.
        /// </summary>
        IList<Projekt> _listProjekte;
        public MasterDataProjektePage()
        {
            InitializeComponent();

			this.Title = AppResources.Projekte;

            _listProjekte = AppManager.MasterDataManager.GetMasterDataProjekte();
            // A null result becomes an empty array so filtering can enumerate without null checks.
            if (_listProjekte is null)
                _listProjekte = Array.Empty<Projekt>();

            lvMasterData.ItemTemplate = new DataTemplate(typeof(MasterDataProjektViewModel));
            lvMasterData.ItemsSource = new ObservableCollection<Projekt>(_listProjekte);

            if (Device.RuntimePlatform.Equals("Android"))
                searchBarListView.HeightRequest = 40;

            searchBarListView.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                FilterListView(searchBarListView.Text);
            };

            searchBarListView.SearchButtonPressed += (object sender, EventArgs e) =>
            {
                FilterListView(searchBarListView.Text);
            };
        }

        public void FilterListView(string filter)
        {
            lvMasterData.BeginRefresh();
            if (string.IsNullOrWhiteSpace(filter))
            {
                lvMasterData.ItemsSource = new ObservableCollection<Projekt>(_listProjekte);
            }
            else
            {
                // Matches AUFTR_NR as text, PRJDESCR or PRJID ignoring case, e.g. filter "ab"
                // keeps a project with PRJID "XAB1".
                lvMasterData.ItemsSource = new ObservableCollection<Projekt>(_listProjekte.Where(x => (x.AUFTR_NR.ToString().Contains(filter, StringComparison.OrdinalIgnoreCase)) || x.PRJDESCR.Contains(filter, StringComparison.OrdinalIgnoreCase) || x.PRJID.Contains(filter, StringComparison.OrdinalIgnoreCase)));
            }
            lvMasterData.EndRefresh();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e is null)
                return;


            var item = (Projekt)e.Item;

            // The message carries the tapped project so subscribers receive the choice before the
            // page is popped.
            MessagingCenter.Send<ProjektChangedMessage>(new ProjektChangedMessage() { Projekt = item }, nameof(ProjektChangedMessage));
            // The pop is not awaited; the handler returns while navigation goes back.
            Navigation.PopAsync();
        }
    }
}
