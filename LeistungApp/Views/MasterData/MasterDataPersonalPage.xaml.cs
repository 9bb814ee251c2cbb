/*
 * Shows the personnel master data as a searchable list where tapping a row toggles its selection,
 * and publishes the selected people when the page is left. The constructor loads the list once
 * into _listPersonal. Every filter builds a new ObservableCollection from that list, so the list
 * view always shows the same Personal objects. Because of that, IsSelected flags set by tapping
 * survive filter changes. On disappearing, all selected entries are sent through MessagingCenter
 * as a RapportPersonalAddMessage.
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
    public partial class MasterDataPersonalPage : ContentPage
    {
        /// <summary>
        /// Full unfiltered list, loaded once; filtering and the disappearing check read this, never
        /// the list view's current source.
        /// </summary>
        IList<Personal> _listPersonal;
        public MasterDataPersonalPage()
        {
            InitializeComponent();

			this.Title = AppResources.Personal;

            _listPersonal = AppManager.MasterDataManager.GetMasterDataPersonal();
            // A null result becomes an empty array so later Where calls can enumerate without null
            // checks.
            if (_listPersonal is null)
                _listPersonal = Array.Empty<Personal>();

            lvMasterData.ItemTemplate = new DataTemplate(typeof(MasterDataPersonalViewModel));
            lvMasterData.ItemsSource = new ObservableCollection<Personal>(_listPersonal);

            if (Device.RuntimePlatform.Equals("Android"))
                searchBarListView.HeightRequest = 40;

            // Typing and pressing the search button both rerun the filter on the current text.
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
                // A blank or whitespace filter restores the full list.
                lvMasterData.ItemsSource = new ObservableCollection<Personal>(_listPersonal);
            }
            else
            {
                // Keeps entries whose INR as text or SUCH_NAME contains the filter ignoring case,
                // e.g. filter "12" keeps INR 312.
                lvMasterData.ItemsSource = new ObservableCollection<Personal>(_listPersonal.Where(x => (x.INR.ToString().Contains(filter, StringComparison.OrdinalIgnoreCase)) || x.SUCH_NAME.Contains(filter, StringComparison.OrdinalIgnoreCase)));
            }
            lvMasterData.EndRefresh();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e is null)
                return;
            if (e.Item is null)
                return;

            var item = (Personal)e.Item;
            // Selection state lives on the shared Personal object, so it persists across
            // filtering; clearing SelectedItem leaves only the bound check image as the visible
            // marker.
            item.IsSelected = !item.IsSelected;
            ((ListView)sender).SelectedItem = null;


        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Checks the whole list, including entries hidden by the current filter; nothing is
            // sent when none is selected.
            var listPersonalSelected = _listPersonal.Where(x => x.IsSelected);
            if(listPersonalSelected.Count() > 0)
            {
                MessagingCenter.Send<RapportPersonalAddMessage>(new RapportPersonalAddMessage() { PersonalList = new ObservableCollection<Personal>(listPersonalSelected) }, nameof(RapportPersonalAddMessage));
            }

        }
    }
}
