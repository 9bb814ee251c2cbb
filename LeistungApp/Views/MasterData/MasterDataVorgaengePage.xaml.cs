/*
 * Page for picking Vorgang entries: it loads the master data list once, shows it in lvMasterData,
 * and narrows it as the search bar text changes. Tapping a row flips that entry's IsSelected flag.
 * When the page disappears, all flagged entries are sent in one RapportVorgaengeAddMessage through
 * MessagingCenter.
 */
using LeistungApp.Messages;
using LeistungApp.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LeistungApp.Extentions;
using LeistungApp.Controllers;
using LeistungApp.Localization;

namespace LeistungApp.Views.MasterData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDataVorgaengePage : ContentPage
    {
        /// <summary>
        /// Unfiltered source list, loaded in the constructor and never reassigned afterwards.
        /// Filtering and the selection sent in OnDisappearing both read from it.
        /// </summary>
        IList<Vorgang> _listVorgaenge;

        public MasterDataVorgaengePage()
        {                        
            InitializeComponent();                        

            Title = AppResources.Vorgaenge;
            _listVorgaenge = AppManager.MasterDataManager.GetMasterDataVorgaenge();
            // A null result becomes an empty list, so FilterListView and OnDisappearing can run
            // Where on _listVorgaenge without null checks.
            if (_listVorgaenge == null)
            {
                _listVorgaenge = new List<Vorgang>();
            }

            lvMasterData.ItemTemplate = new DataTemplate(typeof(MasterDataVorgangViewModel));
            lvMasterData.ItemsSource = new ObservableCollection<Vorgang>(_listVorgaenge);

            // Only Android gets the fixed 40-unit search bar height; other platforms keep their
            // default.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                searchBarListView.HeightRequest = 40;
            }

            searchBarListView.TextChanged += (sender, e) =>
            {
                FilterListView(searchBarListView.Text);
            };

            searchBarListView.SearchButtonPressed += (sender, e) =>
            {
                FilterListView(searchBarListView.Text);
            };
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Where is lazy, so Count() and the ObservableCollection constructor each enumerate
            // the flags as they stand when this method runs.
            IEnumerable<Vorgang> vorgaengeSelected = _listVorgaenge.Where(x => x.IsSelected);
            // No message is sent when nothing is selected. With three flagged entries, one message
            // carries all three.
            if (vorgaengeSelected.Count() > 0)
            {
                MessagingCenter.Send<RapportVorgaengeAddMessage>(new RapportVorgaengeAddMessage { Vorgaenge = new ObservableCollection<Vorgang>(vorgaengeSelected) },
                                                             "RapportVorgaengeAddMessage");
            }
        }        

        public void FilterListView(string filter)
        {
            lvMasterData.BeginRefresh();

            // An empty or whitespace-only filter shows the full list again.
            if (string.IsNullOrWhiteSpace(filter))
            {
                lvMasterData.ItemsSource = new ObservableCollection<Vorgang>(_listVorgaenge);
            }
            else
            {
                // The match is case-insensitive on code or text. Filter "ab" keeps an entry whose
                // NK_CODE is "AB12" or whose NK_TEXT contains "Tab". A new collection is built
                // from the full list on every call, so a wider filter brings back rows that an
                // earlier filter removed.
                lvMasterData.ItemsSource = new ObservableCollection<Vorgang>(_listVorgaenge.Where(
                    x => x.NK_CODE.Contains(filter, StringComparison.OrdinalIgnoreCase) ||
                         x.NK_TEXT.Contains(filter, StringComparison.OrdinalIgnoreCase)));
            }

            lvMasterData.EndRefresh();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // e may arrive as null; the early return keeps the cast of e.Item below from running.
            if (e == null) return; // has been set to null, do not 'process' tapped event

            var item = (Vorgang)e.Item;
            // Each tap flips the flag, so tapping the same row twice leaves it unselected again.
            item.IsSelected = !item.IsSelected;

            ((ListView)sender).SelectedItem = null;
        }
    }
}
