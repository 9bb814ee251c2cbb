/*
 * Builds a header row cell with a light blue background that shows the bound record's INR and
 * SUCH_NAME. INR sits in a 54-unit column with a 6-unit left margin, the same as the LSTA column
 * of the LSTA rows, so both columns line up.
 */
using LeistungApp.Controllers;
using Xamarin.Forms;

namespace LeistungApp.Views.RapportEdit
{
	class RapportPersonalAbsenzViewModel : ViewCell
	{
		public RapportPersonalAbsenzViewModel()
		{
			// The cell height and the grid row height both use HeaderRowHeight, so the list row
			// and its content have the same size.
			Height = DeviceManager.HeaderRowHeight;

			int FontSize = 12;

			Grid gridHead = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnSpacing = 0,
				RowSpacing = 0,
				Padding = new Thickness(0, 0, 0, 0),
			};

			gridHead.RowDefinitions.Add(new RowDefinition { Height = DeviceManager.HeaderRowHeight });

			gridHead.ColumnDefinitions.Add(new ColumnDefinition { Width = 54 });
			gridHead.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			// No child is placed in this 30-unit column, so it only keeps space free at the right
			// edge.
			gridHead.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
			gridHead.BackgroundColor = LayoutManager.LightSeldenorBlue;
			var label_INR = new Label()
			{
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = FontSize,
				Margin = new Thickness(6, 0, 0, 0)
			};
			label_INR.SetBinding(Label.TextProperty, new Binding("INR"));
			gridHead.Children.Add(label_INR, 0, 0);

			var label_SUCH_NAME = new Label()
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = FontSize,
			};
			label_SUCH_NAME.SetBinding(Label.TextProperty, new Binding("SUCH_NAME"));
			gridHead.Children.Add(label_SUCH_NAME, 1, 0);

			View = gridHead;
		}
	}
}
