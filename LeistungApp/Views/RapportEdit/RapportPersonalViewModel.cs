/*
 * Builds the list row for one employee entry of the rapport being edited: the staff number, the
 * name and the total quantity are bound from the row's item. Tapping the total opens the
 * time-recording editor, but only when the settings allow time reporting for the rapport. A red
 * "X" button deletes the employee after the user confirms. The button is added only when the
 * rapport exists and is not yet submitted. Both handlers read the rapport from the shared rapport
 * manager when they run, not from a copy kept by the cell.
 */
using System;
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Controllers.TimeRecording;
using LeistungApp.Extentions;
using LeistungApp.Localization;
using LeistungApp.Messages;
using LeistungApp.Models;
using LeistungApp.Views.RapportEdit.TimeRecordingEditor;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using QuareVio.Lib;

namespace LeistungApp.Views.RapportEdit
{
    class RapportPersonalViewModel : ViewCell
    {
        /// <summary>
        /// Both services are resolved from the container once per cell in the constructor, so every
        /// row holds its own references.
        /// </summary>
        private readonly ITimeRecordingService _timeRecordingService;
        private readonly ISettingsAdapter _settingsAdapter;

        /// <summary>
        /// Re-read from the rapport manager on every access, so the constructor and the handlers
        /// can see different rapports if the edit rapport changes in between.
        /// </summary>
        public Rapport Rapport => AppManager.RapportManager.EditRapport;

        public RapportPersonalViewModel()
        {
            _timeRecordingService = SeldenorIoC.Container.GetInstance<ITimeRecordingService>();
            _settingsAdapter = SeldenorIoC.Container.GetInstance<ISettingsAdapter>();

            Height = DeviceManager.HeaderRowHeight;
            var fontsize = 12;

            // One row and four columns: number (54), name (remaining width), total (60) and the
            // delete button (30).
            var mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = DeviceManager.HeaderRowHeight },
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(54)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(60)},
                    new ColumnDefinition {Width = new GridLength(30)},
                },
                BackgroundColor = LayoutManager.LightSeldenorBlue
            };

            var inr = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = fontsize,
                Margin = new Thickness(6, 0, 0, 0),
            };
            // Binding paths are resolved against the cell's BindingContext, which the handlers
            // expect to be a RapportDetailPersonal.
            inr.SetBinding(Label.TextProperty, "INR");

            mainGrid.Children.Add(inr, 0, 0);

            var such_name = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = fontsize,
            };
            such_name.SetBinding(Label.TextProperty, "SUCH_NAME");
            mainGrid.Children.Add(such_name, 1, 0);

            var menge = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = fontsize,
            };
            // The "{0:F2}" format shows two decimals, e.g. 7.5 is displayed as "7.50".
            menge.SetBinding(Label.TextProperty, "MENGE_TOTAL", BindingMode.Default, null, "{0:F2}");
            mainGrid.Children.Add(menge, 2, 0);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            // Only the total label reacts to taps; the rest of the row does not open the editor.
            menge.GestureRecognizers.Add(tapGestureRecognizer);

            // This is checked once, when the cell is built. A null rapport also hides the button,
            // so rows without an edit rapport cannot be deleted.
            if (Rapport != null && !Rapport.ABGEGEBEN)
            {
                var deleteButton = new Button
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.Red,
                    FontSize = fontsize,
                    Text = "X",
                    BorderWidth = 0
                };
                // Binding "." makes the parameter the row's item itself, so the click handler gets
                // the item shown at click time.
                deleteButton.SetBinding(Button.CommandParameterProperty, ".");
                deleteButton.Clicked += BtnDeleteOnClicked;

                mainGrid.Children.Add(deleteButton, 3, 0);
            }

            View = mainGrid;
        }

        private async void BtnDeleteOnClicked(object sender, EventArgs e)
        {
            var button = (Button) sender;
            var personal = (RapportDetailPersonal) button.CommandParameter;

            // Nothing is deleted unless the user picks the OK button; cancelling leaves the
            // employee untouched.
            if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(
                string.Format(AppResources.ReportPersonalPageDialogsDeleteEmployee, personal.SUCH_NAME),
                AppResources.ReportPersonalPageDialogsDeleteEmployeeTitle,
                AppResources.ReportPersonalPageDialogsDeleteEmployeeButtonOk,
                AppResources.ButtonCancel))
            {
                // The employee's time-recording details are removed first, then the employee is
                // taken out of its own PersonalList, and last the rapport manager deletes the
                // employee from the rapport.
                _timeRecordingService.DeleteAllEmployeeDetails(Rapport, personal);
                personal.PersonalList.Remove(personal);
                AppManager.RapportManager.DeleteRapportPersonal(Rapport, personal);
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The check uses the current rapport, so taps do nothing while time reporting is
            // unavailable for it.
            if (!_settingsAdapter.IsTimeReporingAvailable(Rapport)) return;

            if (BindingContext is RapportDetailPersonal personal)
            {
                // The editor's BindingContext is cast to ViewModelBase to push the page modally;
                // on iOS it is shown full screen.
                var editorPage = new TimeRecordingEditorPage(Rapport, personal);
                ((ViewModelBase)editorPage.BindingContext).PushModalPage(editorPage, presentationStyle: UIModalPresentationStyle.FullScreen);
            }
        }
    }
}
