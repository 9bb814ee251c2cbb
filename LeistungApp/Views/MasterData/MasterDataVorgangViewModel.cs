/*
 * Row layout for a Vorgang list: a single 40-unit grid row shows a selection checkmark, NK_CODE,
 * NK_TEXT and a favourite icon. The row background comes from REG_VORG through a converter. A
 * context action flips the row item's IsFavorit flag and passes the item to
 * MasterDataManager.UpdateVorgang. The page that lists Vorgang entries uses this cell as its item
 * template.
 */
using LeistungApp.Controllers;
using LeistungApp.Localization;
using LeistungApp.Models;
using QuareVio.Lib;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.MasterData
{
    public class MasterDataVorgangViewModel : ViewCell
    {
        public MasterDataVorgangViewModel()
        {
            Grid gridMain;
            Image imageIsSelected;
            Label labelNrValue;
            Label labelValue;
            Image imageIsFavorit;
            MenuItem menuItemFavorit;

            // The two outer columns are a fixed 30 and 40 units; the middle star columns split the
            // rest 1:4. A row 370 units wide leaves 300 units, giving 60 to the code and 240 to
            // the text.
            gridMain = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) }
                }
            };
            // The converter parameter is the grid's BackgroundColor read at this point, before any
            // binding has run. It is passed along with each REG_VORG value.
            gridMain.SetBinding(VisualElement.BackgroundColorProperty, 
                                new Binding("REG_VORG", 
                                converter: new RegVorgToBackgroundColorConverter(), 
                                converterParameter: gridMain.BackgroundColor));            

            imageIsSelected = new Image
            {
                Source = "checked.png",
                HeightRequest = 16,
                WidthRequest = 16,
                VerticalOptions = LayoutOptions.Center
            };
            // The checkmark is visible only while the row item's IsSelected flag is true.
            imageIsSelected.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");

            labelNrValue = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            labelNrValue.SetBinding(Label.TextProperty, "NK_CODE");

            labelValue = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            labelValue.SetBinding(Label.TextProperty, "NK_TEXT");

            imageIsFavorit = new Image
            {
                Source = "favorit.png",
                HeightRequest = 32,
                WidthRequest = 32,
                VerticalOptions = LayoutOptions.Center
            };
            // The favourite icon is visible only while the row item's IsFavorit flag is true.
            imageIsFavorit.SetBinding(VisualElement.IsVisibleProperty, "IsFavorit");

            gridMain.Children.Add(imageIsSelected, 0, 0);
            gridMain.Children.Add(labelNrValue, 1, 0);
            gridMain.Children.Add(labelValue, 2, 0);
            gridMain.Children.Add(imageIsFavorit, 3, 0);

            menuItemFavorit = new MenuItem { Text = AppResources.Favorit };
            // Binding to "." makes the CommandParameter the cell's whole BindingContext, which is
            // the row item itself. The Clicked handler reads that item back from the parameter.
            menuItemFavorit.SetBinding(MenuItem.CommandParameterProperty, ".");
            menuItemFavorit.Clicked += (sender, e) =>
            {
                // The cast assumes the row item is a Vorgang, as it is on the page that uses this
                // cell.
                var item = (Vorgang)((MenuItem)sender).CommandParameter;
                                
                item.IsFavorit = !item.IsFavorit;               
                // The flag is flipped first, so UpdateVorgang receives the item with its new
                // favourite state.
                AppManager.MasterDataManager.UpdateVorgang(item);
            };
            // ContextActions is the long-press or swipe menu of the list row.
            this.ContextActions.Add(menuItemFavorit);

            View = gridMain;
        }        
    }
}
