/*
 * Builds the list row for a Lohnart item. The row is a one-row grid with a selection tick, the
 * LSTA, LSTA_BEZ and LSTA_EH values, and a favourite star, all bound to the item the list sets as
 * the cell's binding context. A context action on the row flips the item's IsFavorit flag and
 * hands the item to the master-data manager to store it.
 */
using Xamarin.Forms;

using LeistungApp.Controllers;
using LeistungApp.Localization;
using LeistungApp.Models;
using LeistungApp.Extentions;

namespace LeistungApp.Views.MasterData
{
    /// <summary>
    /// The whole layout and the context action are set up once in the constructor. The cell keeps
    /// no state of its own, so each row's data comes only from its binding context.
    /// </summary>
    public class MasterDataLohnartViewModel : ViewCell
    {
        #region Constructors

        public MasterDataLohnartViewModel()
        {
            var content = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };

            // The single row is fixed at 40 units, leaving room for the 32-unit star image placed
            // in the last column.
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
            // The three star columns sum to 1, so they share whatever the 30- and 40-unit fixed
            // columns leave. In a 400-unit wide cell, 330 units remain, giving 56.1, 217.8 and
            // 56.1 units to LSTA, LSTA_BEZ and LSTA_EH.
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.17, GridUnitType.Star) });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.66, GridUnitType.Star) });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.17, GridUnitType.Star) });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });

            // Each child is placed with Children.Add(view, column, row), all in row 0. The tick in
            // column 0 is bound to IsSelected, and the star in column 4 is bound to IsFavorit.
            content.Children.Add(
                    new Image
                    {
                        Source = "checked.png",
                        HeightRequest = 16,
                        WidthRequest = 16,
                        VerticalOptions = LayoutOptions.Center
                    }
                    .Invoke(l => l.SetBinding(Image.IsVisibleProperty, nameof(Lohnart.IsSelected))), 0, 0
                );

            content.Children.Add(
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                    .Invoke(l => l.SetBinding(Label.TextProperty, nameof(Lohnart.LSTA))), 1, 0
                );

            content.Children.Add(
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                    .Invoke(l => l.SetBinding(Label.TextProperty, nameof(Lohnart.LSTA_BEZ))), 2, 0
                );

            content.Children.Add(
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                    .Invoke(l => l.SetBinding(Label.TextProperty, nameof(Lohnart.LSTA_EH))), 3, 0
                );

            content.Children.Add(
                    new Image
                    {
                        Source = "favorit.png",
                        HeightRequest = 32,
                        WidthRequest = 32,
                        VerticalOptions = LayoutOptions.Center
                    }
                    .Invoke(l => l.SetBinding(Image.IsVisibleProperty, nameof(Lohnart.IsFavorit))), 4, 0
                );

            var favoriteAction = new MenuItem { Text = AppResources.Favorit };
            // Binding the path "." makes the command parameter the row's item itself, which is why
            // the click handler can cast it to Lohnart.
            favoriteAction.SetBinding(MenuItem.CommandParameterProperty, ".");
            favoriteAction.Clicked += (sender, e) =>
            {
                var menuItem = ((MenuItem)sender);
                Lohnart data = (Lohnart)menuItem.CommandParameter;
                // The flag is toggled before the update call, so the manager receives the item
                // with its new favourite state.
                data.IsFavorit = !data.IsFavorit;
                AppManager.MasterDataManager.UpdateLohnart(data);
            };

            ContextActions.Add(favoriteAction);
            View = content;
        }

        #endregion
    }
}
