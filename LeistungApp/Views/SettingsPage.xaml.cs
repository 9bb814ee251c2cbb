/*
 * Settings screen that shows the time of the last master-data refresh, the signed-in user's domain
 * and the build number, and lets the user refresh master data or log out. The settings adapter and
 * auth service are fetched from the container once in the constructor and kept for the page's
 * lifetime. The refresh label is read from the settings adapter when the page is built and again
 * after each refresh that completes.
 */
using System;
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Controllers.UserAuth;
using LeistungApp.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly IUserAuthService _userAuthService;

        public SettingsPage()
        {
            InitializeComponent();

            _settingsAdapter =
                SeldenorIoC.Container.GetInstance<ISettingsAdapter>();
            _userAuthService = SeldenorIoC.Container.GetInstance<IUserAuthService>();

            Title = AppResources.Einstellungen;
            IconImageSource = "settings.png";

            // Fills the label from the stored value at once, so it is not blank before any refresh
            // runs on this page.
            RefreshLastMasterDataRefreshLabel();
            // The domain is read only when the page is built and is not updated after a later
            // login.
            lblDomain.Text = _userAuthService.CurrentUser.Domain;
            lblVersion.Text = SeldenorIoC.Container.GetInstance<IAppStorageAdapter>().GetBuildNumber();
        }

        /// <summary>
        /// async void because it is an event handler; a refresh that throws is caught here, so the
        /// loading overlay is still hidden and the last timestamp stays.
        /// </summary>
        private async void OnRefreshMasterData(
            object sender,
            EventArgs e)
        {
            App.ShowLoading(
                true,
                AppResources.StammdatenWerdenAktualisiert,
                false);
            
            try
            {
                await AppManager.MasterDataManager.RefreshMasterDataAsync();
                // Runs only if the awaited refresh finishes without throwing, so a failed refresh
                // leaves the old timestamp.
                RefreshLastMasterDataRefreshLabel();
            }
            catch (Exception)
            {
                // ignored: the label keeps the last successful refresh
            }

            App.ShowLoading(false, "", false);
        }

        private void RefreshLastMasterDataRefreshLabel()
        {
            // A null stored timestamp gives an empty label instead of null text.
            lblLastMasterDataRefresh.Text = _settingsAdapter.LastMasterDataRefresh
                                            ?? string.Empty;
        }

        private void OnLogout(
            object sender,
            EventArgs e)
        {
            _userAuthService.Logout();
        }

        protected override bool OnBackButtonPressed()
        {
#pragma warning disable CA1416 // Dieser Aufruf überprüft auf die Plattformkompatibilität
            try
            {

                // On Android the base handler still runs, but its result is dropped and true
                // reports the press as handled. Other platforms, or a failed check, fall through
                // to the base result below.
                if (Device.RuntimePlatform.Equals(Device.Android))
                {
                    base.OnBackButtonPressed();
                    return true;
                }
            } catch (Exception)
            {
                // ignored
            }
#pragma warning restore CA1416 // Dieser Aufruf überprüft auf die Plattformkompatibilität
            return base.OnBackButtonPressed();
        }
    }
}
