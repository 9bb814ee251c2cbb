/*
 * Shows a searchable list of Lohnart records from the master data manager and lets the user pick
 * from it in one of two modes. Without a single target item, each tap toggles the record's
 * IsSelected flag, and when the page disappears any selected records are sent together in one
 * RapportAbsenzenLohnartenAddMessage. With a target item, a tap copies that record's LSTA and
 * LSTA_EH onto the target and pops the page. Filtering rebuilds ItemsSource from the cached full
 * list each time, so the selection flags live on the shared Lohnart objects rather than on the
 * displayed collection.
 */
using LeistungApp.Controllers;
using LeistungApp.Extentions;
using LeistungApp.Localization;
using LeistungApp.Messages;
using LeistungApp.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.MasterData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MasterDataLohnartenPage : ContentPage
    {
        private IList<Lohnart> _listLohnarten;
        private RapportDetailPersonalVorgang _singleTargetItem;

        public MasterDataLohnartenPage(bool bAbsenzen, RapportDetailPersonalVorgang singleTargetItem)
        {
            InitializeComponent();
            Title = AppResources.Lohnarten;
            _singleTargetItem = singleTargetItem;
            _listLohnarten = AppManager.MasterDataManager.GetMasterDataLohnarten(bAbsenzen);
            // A null result becomes an empty array so the later Where calls in filtering and
            // OnDisappearing have a list to run on.
            if(_listLohnarten == null)
                _listLohnarten = new Lohnart[0];
            lvMasterData.ItemTemplate = new DataTemplate(typeof(MasterDataLohnartViewModel));
            lvMasterData.ItemsSource = new ObservableCollection<Lohnart>(_listLohnarten);
            if(Device.RuntimePlatform.Equals("Android"))
                searchBarListView.HeightRequest = 40;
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
            // Reads the full cached list, not the filtered view, so records that were selected and
            // then hidden by a filter are still sent.
            var selectedItems = _listLohnarten.Where(x => x.IsSelected == true);
            if (selectedItems.Count() <= 0)
                return;
            MessagingCenter.Send(new RapportAbsenzenLohnartenAddMessage() { Lohnarten = new ObservableCollection<Lohnart>(selectedItems) }, "RapportAbsenzenLohnartenAddMessage");
        }
        public void FilterListView(string filter)
        {
            lvMasterData.BeginRefresh();
            if (string.IsNullOrWhiteSpace(filter))
            {
                this.lvMasterData.ItemsSource = new ObservableCollection<Lohnart>(_listLohnarten);
            }
            else
            {
                // Matches either the LSTA number as text or the LSTA_BEZ description, ignoring
                // case; for example, the filter "12" matches an LSTA of 120.
                this.lvMasterData.ItemsSource = new ObservableCollection<Lohnart>(_listLohnarten.Where(x =>
                x.LSTA.ToString().Contains(filter, StringComparison.OrdinalIgnoreCase) ||
                x.LSTA_BEZ.Contains(filter, StringComparison.OrdinalIgnoreCase)));

            }
            lvMasterData.EndRefresh();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null)
                return; // has been set to null, do not 'process' tapped event
            var lohnart = (Lohnart)e.Item;
            if (_singleTargetItem == null)
            {
                lohnart.IsSelected = !lohnart.IsSelected;
                ((ListView)sender).SelectedItem = null; // de-select the row
                return;
            }
            // Only the number and the unit are copied onto the target.
            _singleTargetItem.LSTA = lohnart.LSTA;
            _singleTargetItem.LSTA_EH = lohnart.LSTA_EH;
            Navigation.PopAsync();
        }
    }
}
