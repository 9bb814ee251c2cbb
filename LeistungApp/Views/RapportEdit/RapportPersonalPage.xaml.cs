/*
 * Shows the personnel entries of the report under edit in a grouped list and, while the report is
 * not ABGEGEBEN, offers an add button and possibly a time-recording view model. The constructor
 * takes the report from AppManager.RapportManager.EditRapport, and the EditRapport setter decides
 * whether that view model exists. OnAppearing and OnDisappearing pair up the message subscription
 * and the view model's appearing and disappearing calls, so both are active only while the page is
 * visible.
 */
using System;
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Localization;
using LeistungApp.Messages;
using LeistungApp.Models;
using LeistungApp.Views.MasterData;
using LeistungApp.Views.TimeRecording;
using Seldenor.HttpClient.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.RapportEdit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RapportPersonalPage : ContentPage
    {
        private readonly ISettingsAdapter _settingsAdapter;
        private Rapport _editRapport;
        public Rapport EditRapport
        {
            get => _editRapport;
            set
            {
                _editRapport = value;
                // The view model is created only when the settings adapter allows time reporting
                // for this report and the report is not ABGEGEBEN; otherwise it is null, and every
                // later ?. call on it is skipped.
                TimeRecordingViewModel = _settingsAdapter.IsTimeReporingAvailable(_editRapport) && !_editRapport.ABGEGEBEN
                    ? SeldenorIoC.Container.GetInstance<TimeRecordingViewModel>()
                    : null;
                TimeRecordingViewModel?.Initialize(_editRapport);
            }
        }

        /// <summary>
        /// Being bindable, replacing the view model in the EditRapport setter updates any XAML
        /// binding to it.
        /// </summary>
        public static readonly BindableProperty TimeRecordingViewModelProperty =
                BindableProperty.Create(
                    "TimeRecordingViewModel",
                    typeof(TimeRecordingViewModel),
                    typeof(RapportPersonalPage),
                    null,
                    BindingMode.OneWay
                );

        public TimeRecordingViewModel TimeRecordingViewModel
        {
            get => (TimeRecordingViewModel)GetValue(TimeRecordingViewModelProperty);
            set => SetValue(TimeRecordingViewModelProperty, value);
        }

        public RapportPersonalPage()
        {
            // This must be assigned before EditRapport is set below, because the setter calls the
            // adapter.
            _settingsAdapter = SeldenorIoC.Container.GetInstance<ISettingsAdapter>();
            InitializeComponent();

            EditRapport = AppManager.RapportManager.EditRapport;
            Title = AppResources.Personal;
            IconImageSource = "rapportpersonal.png";

            if (!EditRapport.ABGEGEBEN)
            {
                ToolbarItems.Add(new ToolbarItem("Neu", "add.png", this.OnAddPersonal, ToolbarItemOrder.Primary, 1));
            }

            lvPersonal.ItemTemplate = new DataTemplate(typeof(RapportPersonalVorgangViewModel));
            if (!Device.RuntimePlatform.Equals("WinPhone"))
            {
                // ListView für WinPhone unterstützt keine gruppierung. 
                // Windows 10 Mobile hat nur WinPhone als RuntimePlattform.
                // Windows RT hat als RuntimePlattform Windows. 
                lvPersonal.GroupHeaderTemplate = new DataTemplate(typeof(RapportPersonalViewModel));
            }

            lvPersonal.ItemsSource = EditRapport.Details.PersonalList;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Each appearance subscribes once and the matching disappearance removes it, so pages
            // underneath do not also react to lohnart change requests.
            MessagingCenter.Subscribe<RapportLohnartChangingMessage>(
                this,
                "RapportLohnartChangingMessage",
                (msg) =>
                {
                    Navigation.PushAsync(new MasterDataLohnartenPage(false, msg.Item));
                }
            );
            TimeRecordingViewModel?.ViewAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<RapportLohnartChangingMessage>(
                this,
                "RapportLohnartChangingMessage"
            );
            TimeRecordingViewModel?.ViewDisappearing();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var ctrl = (ListView)sender;
            // Clearing the selection removes the highlight from the tapped row.
            ctrl.SelectedItem = null;
        }

        public void OnAddPersonal()
        {
            Navigation.PushAsync(new MasterDataPersonalPage());
        }
    }
}
