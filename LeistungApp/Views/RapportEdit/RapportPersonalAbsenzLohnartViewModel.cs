/*
 * Builds one list row whose single-row grid shows the bound record's LSTA code, LSTA_BEZ text and
 * LSTA_EH unit as labels, and its MENGE value in a numeric entry. All values come through bindings
 * on the cell's binding context. The only outside state it reads is the rapport being edited,
 * checked once here to decide whether the quantity may still be changed.
 */
using LeistungApp.Controllers;
using Xamarin.Forms;
using QuareVio.Lib;

namespace LeistungApp.Views.RapportEdit
{
	class RapportPersonalAbsenzLohnartViewModel:ViewCell
	{
		public RapportPersonalAbsenzLohnartViewModel()
		{
			var FontSize = 12;

			Grid grid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0, 0, 0, 0),
				ColumnSpacing = 0,
				RowSpacing = 0
			};

			grid.RowDefinitions.Add(new RowDefinition { Height = DeviceManager.CellRowHeight });

			// The three fixed columns take 54 + 26 + 70 = 150 units, and the star column gets
			// whatever width remains, so on a narrow screen the description is squeezed first.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 54 });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 26 });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });

			var label_LSTA = new Label()
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = FontSize,
				VerticalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(6, 0, 0, 0)
			};
			label_LSTA.SetBinding(Label.TextProperty, new Binding("LSTA"));
			grid.Children.Add(label_LSTA, 0, 0);

			var label_LSTA_Text = new Label()
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = FontSize,
				VerticalTextAlignment = TextAlignment.Center,
			};
			label_LSTA_Text.SetBinding(Label.TextProperty, new Binding("LSTA_BEZ"));
			grid.Children.Add(label_LSTA_Text, 1, 0);

			// Mengeneinheit
			var label_Einheit = new Label()
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = FontSize,
				VerticalTextAlignment = TextAlignment.Center,
			};
			label_Einheit.SetBinding(Label.TextProperty, new Binding("LSTA_EH"));
			grid.Children.Add(label_Einheit, 2, 0);

			// Quantity
			var entry_Quantity = new Entry
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				WidthRequest = 70,
				FontSize = FontSize,
				Keyboard = Keyboard.Numeric,
			};

			// Entry.Text binds two-way by default, so typed text goes back through DoubleConverter
			// into MENGE.
			entry_Quantity.SetBinding(Entry.TextProperty, new Binding("MENGE", converter: new DoubleConverter()));

			// This is read once when the cell is built and is not bound, so a rapport marked
			// ABGEGEBEN later leaves already created cells editable; a null EditRapport leaves the
			// entry enabled.
			if (AppManager.RapportManager.EditRapport != null && AppManager.RapportManager.EditRapport.ABGEGEBEN)
			{
				entry_Quantity.IsEnabled = false;
			}

			grid.Children.Add(entry_Quantity, 3, 0);

			View = grid;

		}
	}
}
