/*
 * Row layout for a project list: a two-row grid shows the AUFTR_NR and PRJDESCR values of the
 * bound item side by side on top, with PRJID on its own line below. Every label takes its text by
 * binding, so the cell only builds the layout and each row's item supplies the values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.MasterData
{
    public class MasterDataProjektViewModel : ViewCell
    {
        public MasterDataProjektViewModel()
        {
            Grid gridMain;
            Label labelNr;
            Label labelValue;
            Label labelSubValue;            

            // Both rows are a fixed 20 units high, so each cell is 40 units tall. The two star
            // columns split the remaining width 1:3, so a 400-unit-wide row gives 100 units to the
            // number column and 300 to the description.
            gridMain = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.75, GridUnitType.Star) }
                }
            };             
            
            labelNr = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness(6, 0, 0, 0) };
            labelNr.SetBinding(Label.TextProperty, "AUFTR_NR");

            labelValue = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            labelValue.SetBinding(Label.TextProperty, "PRJDESCR");

            // The 6-unit left margin matches labelNr, so the PRJID line lines up under the number
            // above it.
            labelSubValue = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness(6, 0, 0, 0) };
            labelSubValue.SetBinding(Label.TextProperty, "PRJID");            

            gridMain.Children.Add(labelNr, 0, 0);
            gridMain.Children.Add(labelValue, 1, 0);

            gridMain.Children.Add(labelSubValue, 0, 1);
            // Spanning both columns lets the PRJID text use the full row width instead of only the
            // narrow first quarter.
            Grid.SetColumnSpan(labelSubValue, 2);
            
            View = gridMain;            
        }                
    }
}
