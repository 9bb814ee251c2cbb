/*
 * Builds the list row for a Material item. The row is a one-row grid with a selection tick, the
 * TEXT and EINH values and a favourite star, each bound to the item the list view sets as the
 * binding context. The material page uses this cell as its item template, so the tick is bound to
 * the IsSelected flag that taps toggle there. A context action flips the item's IsFavorit flag and
 * passes the item to the master-data manager's UpdateMaterial.
 */
using Xamarin.Forms;

using LeistungApp.Controllers;
using LeistungApp.Localization;
using LeistungApp.Models;
using LeistungApp.Extentions;

namespace LeistungApp.Views.MasterData
{
    /// <summary>
    /// MasterData ViewCell
    /// </summary>
    public class MasterDataMaterialViewModel : ViewCell
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:MasterDataMaterialViewModel"/> class.
        /// </summary>
        public MasterDataMaterialViewModel()
        {
            var content = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };
            // The row height is fixed at 40 units, enough for the 32-unit star image.
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
            // The fixed 30- and 40-unit columns hold the tick and the star, and the two star
            // columns split what is left 80 to 20. A 400-unit wide cell therefore gives TEXT 264
            // units and EINH 66.
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });

            // Visibility is bound to IsSelected, the flag the material page toggles when a row is
            // tapped.
            content.Children.Add(
                    new Image
                    {
                        Source = "checked.png",
                        HeightRequest = 16,
                        WidthRequest = 16,
                        VerticalOptions = LayoutOptions.Center
                    }
                    .Invoke(l => l.SetBinding(Image.IsVisibleProperty, nameof(Material.IsSelected))), 0, 0
                );

            content.Children.Add(
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                    .Invoke(l => l.SetBinding(Label.TextProperty, nameof(Material.TEXT))), 1, 0
                );

            content.Children.Add(
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                    .Invoke(l => l.SetBinding(Label.TextProperty, nameof(Material.EINH))), 2, 0
                );


            // The star sits in column 3, the last column here, and is bound to IsFavorit, the flag
            // the context action below toggles.
            content.Children.Add(
                    new Image
                    {
                        Source = "favorit.png",
                        HeightRequest = 32,
                        WidthRequest = 32,
                        VerticalOptions = LayoutOptions.Center
                    }
                    .Invoke(l => l.SetBinding(Image.IsVisibleProperty, nameof(Material.IsFavorit))), 3, 0
                );

            var favoriteAction = new MenuItem { Text = AppResources.Favorit };
            // The "." path binds the command parameter to the row's Material item, which the click
            // handler casts and passes on after flipping IsFavorit.
            favoriteAction.SetBinding(MenuItem.CommandParameterProperty, ".");
            favoriteAction.Clicked += (sender, e) =>
            {
                var menuItem = ((MenuItem)sender);
                Material data = (Material)menuItem.CommandParameter;
                data.IsFavorit = !data.IsFavorit;
                AppManager.MasterDataManager.UpdateMaterial(data);
            };

            ContextActions.Add(favoriteAction);

            View = content;
        }
        #endregion
    }
}
