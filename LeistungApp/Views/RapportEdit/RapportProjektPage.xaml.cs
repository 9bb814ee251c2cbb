/*
 * Shows and edits the project part of the report that the rapport manager currently holds: a date
 * picker, a tappable project description and a list of the report's activities. The constructor
 * binds the grid to that report. Unless the report is already handed in, it also adds a toolbar
 * item and a tap gesture that open master-data pages for picking an activity or a project. For a
 * new report, the first appearance pushes the project picker once. Activity edits and deletes go
 * through the activity edit page and the rapport manager.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

using LeistungApp.Models;
using LeistungApp.Controllers;
using LeistungApp.Localization;
using LeistungApp.Adapters;
using LeistungApp.Views.MasterData;
using QuareVio.Lib;

namespace LeistungApp.Views.RapportEdit
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RapportProjektPage : ContentPage
	{
		public Rapport EditRapport { set; get; }
		private readonly ISettingsAdapter _settingsAdapter;
	
		private bool _bNewRapport;
		/// <summary>
		/// Set after the first automatic push, so that OnAppearing firing again when the picker is
		/// popped does not reopen it.
		/// </summary>
		private bool _bNewRapportShowedProjekteAuswahl;
	
		public RapportProjektPage(bool bNewRapport)
		{
			InitializeComponent();

			_settingsAdapter = SeldenorIoC.Container.GetInstance<ISettingsAdapter>();

			Title = AppResources.Projekt;
			this.IconImageSource = "rapportprojekt.png";
			
			this.EditRapport = AppManager.RapportManager.EditRapport;
			_bNewRapport = bNewRapport;
			
			grid.BackgroundColor = LayoutManager.LightSeldenorBlue;
			grid.BindingContext = EditRapport;
			
			if (!EditRapport.ABGEGEBEN)
			{
				this.ToolbarItems.Add(new ToolbarItem("Neu", "add.png", () => { this.OnAddVorgang(); }, ToolbarItemOrder.Primary, 1));
				var tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.Tapped += (s, e) => { this.OnProjektChanging(); };
				txtPRJDESCR.GestureRecognizers.Add(tapGestureRecognizer);				
			}
			else
			{
				txtDATUM.IsEnabled = false;
			}
			
			if (bNewRapport)
			{
				// Sets the earliest selectable date from the allowed days back, for example today
				// minus 3 days when the setting is 3.
				txtDATUM.MinimumDate = DateTime.Today.AddDays(-1 * _settingsAdapter.AllowReporingDaysBack);
			}
			
			lvVorgaenge.ItemsSource = EditRapport.Details.Vorgaenge;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

			if (_bNewRapport && !_bNewRapportShowedProjekteAuswahl)
			{
				Navigation.PushAsync(new MasterDataProjektePage());
				_bNewRapportShowedProjekteAuswahl = true;
			}
		}

		private void OnProjektChanging()
		{
			Navigation.PushAsync(new MasterDataProjektePage());
		}
		
		public void OnAddVorgang()
		{
			Navigation.PushAsync(new MasterDataVorgaengePage());	
		}

		public void OnVorgangItemTapped(object sender, ItemTappedEventArgs e)
		{
			var selectedVorgang = (RapportDetailVorgang)((ListView)sender).SelectedItem;
			Navigation.PushAsync(new RapportVorgangEditPage(selectedVorgang, EditRapport.ABGEGEBEN));
			((ListView)sender).SelectedItem = null;
		}

		public void OnVorgangDelete (object sender, EventArgs e)
		{
			// Handed-in reports keep their activities, so the delete action returns without
			// effect.
			if (this.EditRapport.ABGEGEBEN)
				return;
			
			var menuItem = ((MenuItem)sender);
			var rapportDetailVorgang = ((RapportDetailVorgang)menuItem.CommandParameter);
			AppManager.RapportManager.OnRapportVorgangDelete(EditRapport,rapportDetailVorgang);
		}
	}
}
