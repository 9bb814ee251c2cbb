using System;

using LeistungApp.Controllers;
using LeistungApp.Localization;

using Xamarin.Forms;

namespace LeistungApp.Views.MasterPage
{
    /// <summary>
    /// Root page after login: the flyout menu opens each main page as the root of the detail's
    /// navigation stack; the open reports come first.
    /// </summary>
    public class MainPage : FlyoutPage
    {
        class MenuEntry
        {
            public string Title { get; set; }
            public string Icon { get; set; }
            public Func<Page> Create { get; set; }
        }

        public MainPage()
        {
            var menu = new ListView
            {
                ItemsSource = new[]
                {
                    new MenuEntry { Title = AppResources.Rapporte, Icon = "rapports.png", Create = () => new RapportsPage(RapportsType.Offene) },
                    new MenuEntry { Title = AppResources.AbgegebeneRapporte, Icon = "commit.png", Create = () => new RapportsPage(RapportsType.Abgegebene) },
                    new MenuEntry { Title = AppResources.Tagesuebersicht, Icon = "tagesuebersicht.png", Create = () => new ReportTagesuebersichtPage() },
                    new MenuEntry { Title = AppResources.Einstellungen, Icon = "settings.png", Create = () => new SettingsPage() },
                },
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = new ImageCell();
                    cell.SetBinding(TextCell.TextProperty, nameof(MenuEntry.Title));
                    cell.SetBinding(ImageCell.ImageSourceProperty, nameof(MenuEntry.Icon));
                    return cell;
                })
            };
            menu.ItemTapped += (sender, e) =>
            {
                menu.SelectedItem = null;
                Detail = new NavigationPage(((MenuEntry)e.Item).Create());
                IsPresented = false;
            };

            Flyout = new ContentPage { Title = "Menü", Content = menu };
            Detail = new NavigationPage(new RapportsPage(RapportsType.Offene));
        }

        /// <summary>
        /// Loads the master data behind the loading dialog, e.g. after a login to another domain.
        /// </summary>
        public async void RefreshMasterDataOnStartUp(bool refresh)
        {
            if (!refresh)
                return;

            App.ShowLoading(true, AppResources.StammdatenWerdenAktualisiert);
            try
            {
                await AppManager.MasterDataManager.RefreshMasterDataAsync();
            }
            catch (Exception)
            {
                // ignored, as in SettingsPage: the loading dialog still closes
            }

            App.ShowLoading(false);
        }
    }
}
