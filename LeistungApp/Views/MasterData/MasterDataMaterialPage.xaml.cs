/*
 * Shows the material master data in a searchable list and lets the user mark items by tapping
 * them. The full list is loaded once into _listMaterial. The search bar rebuilds the list view's
 * source from that list on every change, and taps toggle IsSelected on the shared Material
 * objects, so marks survive filtering. When the page disappears, every marked item, whether
 * visible or filtered out, is sent through MessagingCenter in a RapportMaterialAddMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LeistungApp.Controllers;
using LeistungApp.Extentions;
using LeistungApp.Models;
using LeistungApp.Localization;
using LeistungApp.Messages;

namespace LeistungApp.Views.MasterData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDataMaterialPage : ContentPage
    {
        #region Private Properties

        /// <summary>
        /// Complete, unfiltered material list; filtering only reads from it, and OnDisappearing
        /// scans it for marked items.
        /// </summary>
        private IList<Material> _listMaterial;

        #endregion

        #region Constructors

        public MasterDataMaterialPage()
        {
            // Xaml Design initialization
            InitializeComponent();

            // Page Title
            Title = AppResources.Material;

            // List data
            _listMaterial = AppManager.MasterDataManager.GetMasterDataMaterial();
            // A null result is replaced by an empty array, so later filtering and the selection
            // scan need no null check.
            if (_listMaterial is null)
                _listMaterial = Array.Empty<Material>();


            // ListView datacontext
            lvMasterData.ItemTemplate = new DataTemplate(typeof(MasterDataMaterialViewModel));
            lvMasterData.ItemsSource = new ObservableCollection<Material>(_listMaterial);

            // SearchBar height on Android only
            if (Device.RuntimePlatform.Equals("Android"))
                searchBarListView.HeightRequest = 40;

            // Search
            searchBarListView.TextChanged += (sender, e) => FilterListView(searchBarListView.Text);
            searchBarListView.SearchButtonPressed += (sender, e) => FilterListView(searchBarListView.Text);
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Runs on every text change and on the search button. A blank or whitespace filter
        /// restores all items; otherwise an item stays if TEXT or EINH contains the filter,
        /// ignoring case, so "cab" keeps an item whose TEXT is "Cable".
        /// </summary>
        public void FilterListView(string filter)
        {
            lvMasterData.BeginRefresh();

            if (string.IsNullOrWhiteSpace(filter))
                lvMasterData.ItemsSource = new ObservableCollection<Material>(_listMaterial);
            else
                lvMasterData.ItemsSource = new ObservableCollection<Material>(_listMaterial.Where(x =>
                                                                x.TEXT.Contains(filter, StringComparison.CurrentCultureIgnoreCase)
                                                                || x.EINH.Contains(filter, StringComparison.CurrentCultureIgnoreCase)));
            
            lvMasterData.EndRefresh();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e is null)
                return;

            Material masterdata = e.Item as Material;
            // The item itself is toggled, not the list view's selection, so the mark stays on the
            // object in _listMaterial where OnDisappearing later finds it.
            masterdata.IsSelected = !masterdata.IsSelected;

            // Selected Item löschen -> kein Highlight bei der Zelle
            ((ListView)sender).SelectedItem = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The query runs against the full list, so items marked before a narrowing search are
            // still included. Nothing is sent when no item is marked, and a new message is sent
            // each time the page disappears while any item is still marked.
            var selectedMaterial = _listMaterial.Where(x => x.IsSelected);
            if (selectedMaterial.Count() > 0)
            {
                var rapportMaterialAddMessage = new RapportMaterialAddMessage
                {
                    MaterialList = new ObservableCollection<Material>(selectedMaterial),
                };
                MessagingCenter.Send(rapportMaterialAddMessage, "RapportMaterialAddMesage");
            }
        }

        #endregion
    }
}
