/*
 * Lists the absences of the rapport under edit, grouped by person, and clears each tapped row's
 * selection; unless the rapport is ABGEGEBEN, a toolbar button opens MasterDataLohnartenPage.
 */
using System;
using LeistungApp.Controllers;
using LeistungApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.RapportEdit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RapportSpesenAbsenzenPage : ContentPage
    {
        public Rapport EditRapport { get; set; }
		public RapportSpesenAbsenzenPage () {
            this.InitializeComponent();
            // The rapport is read once from AppManager.RapportManager, so it must be set there
            // before this page is built.
            this.EditRapport = AppManager.RapportManager.EditRapport;
            this.Title = Localization.AppResources.SpesenAbsenzen;
            this.IconImageSource = "rapportspesenabsenzen.png";
            if (!this.EditRapport.ABGEGEBEN)
            {
                this.ToolbarItems.Add(new ToolbarItem("Neu", "add.png", () => { this.OnAddLohnart(); }, ToolbarItemOrder.Primary, 1));
            }
            this.lvAbsenzen.ItemTemplate = new DataTemplate(typeof(RapportPersonalAbsenzLohnartViewModel));
            // On "WinPhone" no group header template is set, so groups show without headers.
            if (!Device.RuntimePlatform.Equals("WinPhone"))
            {
                this.lvAbsenzen.GroupHeaderTemplate = new DataTemplate(typeof(RapportPersonalAbsenzViewModel));
            }
            this.lvAbsenzen.ItemsSource = this.EditRapport.Details.PersonalAbsenzenList;
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListView list = (ListView)sender;
            // Resetting the selection lets the same row be tapped again without staying
            // highlighted.
            list.SelectedItem = null;
        }

        
        /// <summary>
        /// Only reached through the "Neu" toolbar button, which exists only while ABGEGEBEN is
        /// false.
        /// </summary>
        public void OnAddLohnart()
        {

            this.Navigation.PushAsync(new MasterData.MasterDataLohnartenPage(true, null));
        }
    }
}
