/*
 * Builds each personnel list row in code as a one-row grid holding a check image, the number, the
 * name and a favourite image, all bound to the row's Personal item. The check image follows
 * IsSelected, which the page toggles on tap. The favourite image follows IsFavorit, which the
 * row's context menu item flips and writes back through the master data manager.
 */
using Xamarin.Forms;

using LeistungApp.Controllers;
using LeistungApp.Models;
using LeistungApp.Localization;

namespace LeistungApp.Views.MasterData
{
	public class MasterDataPersonalViewModel : ViewCell
    {
        public MasterDataPersonalViewModel()
        {
            // The star columns share the width left after the fixed 30 and 40 columns in a 1:4
            // ratio, e.g. a 330-wide row leaves 260, giving the number 52 and the name 208.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(40, GridUnitType.Absolute) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) },
					new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) }
                },
            };

            var image = new Image
            {
                Source = "checked.png",
                HeightRequest = 16,
                WidthRequest = 16,
                VerticalOptions = LayoutOptions.Center
            };
            // Bindings resolve against the cell's BindingContext, so the check mark shows only
            // while the item is selected.
            image.SetBinding(Image.IsVisibleProperty, new Binding("IsSelected"));
            grid.Children.Add(image, 0, 0);

            var labelNr = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            labelNr.SetBinding(Label.TextProperty, new Binding("INR"));
            grid.Children.Add(labelNr, 1, 0);

            var labelName = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            labelName.SetBinding(Label.TextProperty, new Binding("SUCH_NAME"));
            grid.Children.Add(labelName, 2, 0);

            // The variable is reused; the first image is already in the grid, so replacing the
            // reference does not remove it.
            image = new Image
            {
                Source = "favorit.png",
                HeightRequest = 32,
                WidthRequest = 32,
                VerticalOptions = LayoutOptions.Center
            };
            image.SetBinding(Image.IsVisibleProperty, new Binding("IsFavorit"));
            grid.Children.Add(image, 3, 0);

            var favoritMenuItem = new MenuItem { Text = AppResources.Favorit };
            // Binding path "." passes the whole Personal item as the parameter, which is how the
            // Clicked handler reaches the row's data.
            favoritMenuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            favoritMenuItem.Clicked += (sender, e) =>
            {
                var context = (Personal)((MenuItem)sender).CommandParameter;
                context.IsFavorit = !context.IsFavorit;
                // Stores the flipped favourite flag through the master data manager.
                AppManager.MasterDataManager.UpdatePersonal(context);
            };

            // Context actions appear on the platform's long-press or swipe gesture for the row.
            ContextActions.Add(favoritMenuItem);
            View = grid;
        }
	}
}
