/*
 * Builds the view for one time-recording row, which the page's collectionView uses as its item
 * template. The row is a SwipeView: swiping reveals a delete action, and the content is a
 * single-row grid. The grid holds an error indicator, then the from time, to time and wage type,
 * each behind a one-unit divider, and finally the duration. Each tappable cell sends the row item
 * to a command on collectionView's BindingContext. CreateTapLabel, CreateRippleEffect and
 * CreateDivider return new instances on every call, so rows never share views or effects.
 */
using Xamarin.Forms;
using LeistungApp.Controls;
using LeistungApp.Effects;
using LeistungApp.Views.Base;

namespace LeistungApp.Views.RapportEdit.TimeRecordingEditor
{
	public partial class TimeRecordingEditorPage : BaseContentPage
	{
		private View CreateTimeRecordingItemView()
		{
			var swipeView = new SwipeView();

			var deleteItem = new SwipeItem
			{
				IconImageSource = (ImageSource)App.Current.Resources["ToolbarIconTrash"],
				BackgroundColor = Color.Red,
			};
			// The swipe item's own BindingContext is the row item, so the command is read from
			// collectionView's BindingContext, and the "." binding passes the row item itself as
			// the parameter.
			deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteItemCommand", source: collectionView));
			deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
			swipeView.RightItems.Add(deleteItem);

			// The first column is 42 units wide for the error symbol, and columns 1, 3, 5 and 7
			// are one unit wide for dividers. The four star columns split the remaining width
			// equally.
			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(42) },
					new ColumnDefinition { Width = new GridLength(1) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength(1) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength(1) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength(1) },
					new ColumnDefinition { Width = GridLength.Star },
				},
			};
			// The converter receives the three values in this order: IsForeign, OverlappingItem,
			// IsPause.
			grid.SetBinding(VisualElement.BackgroundColorProperty, new MultiBinding
			{
				Bindings =
				{
					new Binding("IsForeign"),
					new Binding("OverlappingItem"),
					new Binding("IsPause"),
				},
				Converter = (IMultiValueConverter)App.Current.Resources["TimeRecordingBackgroundColorConverter"],
			});

			var errorLabel = new ExtendedLabel
			{
				Margin = new Thickness(6,0,0,0),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
			};
			// HasError alone drives the symbol, color, font and enabled state of this label.
			errorLabel.SetBinding(Label.TextProperty, new Binding("HasError") { Converter = (IValueConverter)App.Current.Resources["ErrorStatusToSymbol"] });
			errorLabel.SetBinding(Label.TextColorProperty, new Binding("HasError") { Converter = (IValueConverter)App.Current.Resources["ErrorStatusToColor"] });
			errorLabel.SetBinding(Label.FontFamilyProperty, new Binding("HasError") { Converter = (IValueConverter)App.Current.Resources["ErrorStatusToFont"] });
			errorLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("HasError"));
			errorLabel.SetBinding(ExtendedLabel.TapCommandProperty, new Binding("BindingContext.ShowEntryErrorCommand", source: collectionView));
			errorLabel.SetBinding(ExtendedLabel.TapCommandParameterProperty, new Binding("."));
			errorLabel.Effects.Add(CreateRippleEffect());
			grid.Children.Add(errorLabel, 0, 0);

			grid.Children.Add(CreateDivider(), 1, 0);
			grid.Children.Add(CreateTapLabel("From", "TimeRecordingTimeConverter", "BindingContext.SelectTimeFromCommand"), 2, 0);
			grid.Children.Add(CreateDivider(), 3, 0);
			grid.Children.Add(CreateTapLabel("To", "TimeRecordingTimeConverter", "BindingContext.SelectTimeToCommand"), 4, 0);
			grid.Children.Add(CreateDivider(), 5, 0);
			grid.Children.Add(CreateTapLabel("WageTypeStr", "TimeRecordingWageTypeConverter", "BindingContext.SelectWageTypeCommand"), 6, 0);
			grid.Children.Add(CreateDivider(), 7, 0);

			var durationLabel = new Label
			{
				Margin = new Thickness(0,0,6,0),
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center,
			};
			durationLabel.SetBinding(Label.TextProperty, new Binding("DurationStr"));
			grid.Children.Add(durationLabel, 8, 0);

			swipeView.Content = grid;
			return swipeView;
		}

		/// <summary>
		/// The converterKey must name an IValueConverter in the application resources, or the cast
		/// throws. The commandPath is resolved against collectionView, so it should start with
		/// "BindingContext." to reach a command on the page's binding context.
		/// </summary>
		private ExtendedLabel CreateTapLabel(string path, string converterKey, string commandPath)
		{
			var label = new ExtendedLabel
			{
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center,
			};
			label.SetBinding(Label.FormattedTextProperty, new Binding(path) { Converter = (IValueConverter)App.Current.Resources[converterKey] });
			label.SetBinding(ExtendedLabel.TapCommandProperty, new Binding(commandPath, source: collectionView));
			label.SetBinding(ExtendedLabel.TapCommandParameterProperty, new Binding("."));
			label.Effects.Add(CreateRippleEffect());
			return label;
		}

		/// <summary>
		/// A new effect is created for each label so that no effect instance is shared between
		/// elements.
		/// </summary>
		private static TransparentSelectableEffect CreateRippleEffect()
		{
			return new TransparentSelectableEffect
			{
				IsBorderless = true,
				Color = (Color)App.Current.Resources["ColorEffectRipple"],
			};
		}

		/// <summary>
		/// The divider fills its one-unit grid column. Its margin, height and color come from
		/// application resources, which must exist with matching types or the casts fail.
		/// </summary>
		private static BoxView CreateDivider()
		{
			return new BoxView
			{
				Margin = (Thickness)App.Current.Resources["MarginDivider"],
				HeightRequest = (double)App.Current.Resources["HeightDivider"],
				Color = (Color)App.Current.Resources["ColorEffectBorder"],
			};
		}
	}
}
