/*
 * Builds the list row for one activity line of an employee in the edited rapport. The row shows
 * the activity code and text, a fixed "LA" caption, a button with the wage type, that type's unit,
 * and an editable quantity. The background color comes from REG_VORG through a converter. A tap on
 * the wage-type button publishes a change request for the row's item through the MessagingCenter
 * instead of editing the item itself. When the edit rapport is submitted, the button handler
 * returns early and the quantity field is disabled.
 */
using LeistungApp.Controllers;
using LeistungApp.Localization;
using LeistungApp.Models;
using QuareVio.Lib;
using LeistungApp.Messages;
using Xamarin.Forms;

namespace LeistungApp.Views.RapportEdit
{
    class RapportPersonalVorgangViewModel : ViewCell
    {
        public RapportPersonalVorgangViewModel()
        {
            var fontsize = 12;

            // Six columns: code (54), text (remaining width), caption (20), wage-type button, unit
            // (26) and quantity (70).
            var mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition {Height = DeviceManager.CellRowHeight},
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(54)},
                    new ColumnDefinition {Width = new GridLength(1,GridUnitType.Star),},
                    new ColumnDefinition {Width = new GridLength(20)},
                    new ColumnDefinition {Width = new GridLength(DeviceManager.LSTAButtonWidth)},
                    new ColumnDefinition {Width = new GridLength(26)},
                    new ColumnDefinition {Width = new GridLength(70)}
                }
            };
            // The fourth argument is the converter parameter, so the converter receives the grid's
            // background color at construction time along with REG_VORG.
            mainGrid.SetBinding(Grid.BackgroundColorProperty, new Binding("REG_VORG", BindingMode.Default, new RegVorgToBackgroundColorConverter(), mainGrid.BackgroundColor));

            var nk_code = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = fontsize,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(6, 0, 0, 0)
            };
            nk_code.SetBinding(Label.TextProperty, "NK_CODE");

            mainGrid.Children.Add(nk_code, 0, 0);

            var nk_text = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = fontsize,
                VerticalTextAlignment = TextAlignment.Center,
            };


            nk_text.SetBinding(Label.TextProperty, "NK_TEXT");
            mainGrid.Children.Add(nk_text, 1, 0);

            var la = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = AppResources.LA,
                FontSize = fontsize,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            mainGrid.Children.Add(la, 2, 0);

            var lsta = new Button
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = DeviceManager.LSTAButtonWidth,
                FontSize = fontsize,
                BorderWidth = 0
            };
            lsta.SetBinding(Button.CommandParameterProperty, ".");
            // The button text is the wage type; the item itself goes along as the command
            // parameter.
            lsta.SetBinding(Button.TextProperty, "LSTA");
            lsta.Clicked += (sender, e) =>
            {
                // Achtung self.Bindingcontext darf hier nicht benutzt werden,
                // weil beim Click der Item getauscht wird -> der BindingContext  einer CellView wird neu gesetzt. dadurch geht "this" verloren

                if (AppManager.RapportManager.EditRapport != null && AppManager.RapportManager.EditRapport.ABGEGEBEN)
                    return;
                var lstaButton = (Button)sender;
                var detail = (RapportDetailPersonalVorgang)lstaButton.CommandParameter;

                // The cell only announces which item should change its wage type; the change
                // itself is left to whoever subscribes to this key.
                MessagingCenter.Send(new RapportLohnartChangingMessage { Item = detail }, "RapportLohnartChangingMessage");
            };


            mainGrid.Children.Add(lsta, 3, 0);

            var laeh = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = fontsize,
                VerticalTextAlignment = TextAlignment.Center,
            };


            laeh.SetBinding(Label.TextProperty, "LSTA_EH");
            mainGrid.Children.Add(laeh, 4, 0);


            // The numeric keyboard limits typing on the device; the text still goes through the
            // converter below.
            var menge = new Entry
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                WidthRequest = 70,
                FontSize = fontsize,
                Keyboard = Keyboard.Numeric,
            };
            // An Entry's Text binds two-way by default, so typed text is written back to MENGE
            // through the DoubleConverter.
            menge.SetBinding(Entry.TextProperty, "MENGE", converter: new DoubleConverter());
            // Evaluated only when the cell is built; a rapport submitted later does not disable an
            // existing field.
            if (AppManager.RapportManager.EditRapport != null && AppManager.RapportManager.EditRapport.ABGEGEBEN)
                menge.IsEnabled = false;
            mainGrid.Children.Add(menge, 5, 0);

            View = mainGrid;
        }
    }
}
