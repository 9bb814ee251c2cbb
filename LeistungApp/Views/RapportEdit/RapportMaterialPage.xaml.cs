/*
 * Shows the material list of the rapport held in AppManager.RapportManager.EditRapport, with a
 * header cell per material group and an editable quantity row per entry. The page reads
 * EditRapport in its constructor and dereferences it, so it must be set before the page is
 * created. The header and row cells read the same shared EditRapport when the ListView builds
 * them. Editing controls (the add toolbar item, the header's delete button and an enabled quantity
 * Entry) appear only while the rapport is not ABGEGEBEN.
 */
using LeistungApp.Controllers;
using LeistungApp.Extentions;
using LeistungApp.Localization;
using LeistungApp.Models;
using LeistungApp.Views.MasterData;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuareVio.Lib;

namespace LeistungApp.Views.RapportEdit
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RapportMaterialPage : ContentPage
	{
		public Rapport EditRapport { get; set; }

		public RapportMaterialPage()
		{
			InitializeComponent();

			// Taken from the shared manager rather than passed in, so the page and the cells it
			// creates work on the same rapport.
			this.EditRapport = AppManager.RapportManager.EditRapport;

			this.Title = AppResources.Material;
			this.IconImageSource = "rapportmaterial.png";

			if (!EditRapport.ABGEGEBEN)
			{
				// Added only for a rapport that is not ABGEGEBEN, so a submitted rapport offers no
				// way to add material from this page.
				this.ToolbarItems.Add(new ToolbarItem("Neu", "add.png", () =>
				{
					OnAddMaterial();
				}, ToolbarItemOrder.Primary, 1));
			}

			this.lvMaterial.ItemTemplate = new DataTemplate(typeof(RapportMaterialVorgangViewModel));
			// On WinPhone the header template is not set, so the header cells and their delete
			// buttons are not shown there.
			if (!Device.RuntimePlatform.Equals("WinPhone"))
			{
				this.lvMaterial.GroupHeaderTemplate = new DataTemplate(typeof(RapportMaterialViewModel));
			}
			// The ListView binds straight to the rapport's list, so changes to that list show in
			// the view.
			this.lvMaterial.ItemsSource = this.EditRapport.Details.MaterialList;
		}

		public void OnAddMaterial()
		{
			Navigation.PushAsync(new MasterDataMaterialPage());
		}

		/// <summary>
		/// Clears the selection at once, so a tapped row does not stay highlighted.
		/// </summary>
		public void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			((ListView)sender).SelectedItem = null;
		}
	}

	/// <summary>
	/// Kopf des Materiallistviews
	/// </summary>
	class RapportMaterialViewModel : ViewCell
	{
		public RapportMaterialViewModel()
		{
			this.Height = DeviceManager.HeaderRowHeight;
			var fontsize = 12;

			var rowGrid = new Grid()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnSpacing = 0,
				RowSpacing = 0,
				Padding = new Thickness(0, 0, 0, 0),
			};

			rowGrid.RowDefinitions.Add(new RowDefinition
			{
				Height = DeviceManager.HeaderRowHeight
			});

			// A star column for the text plus fixed 60, 60 and 30 units for unit, total quantity
			// and the delete button, 150 fixed units in all.
			rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
			rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
			rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });

			rowGrid.BackgroundColor = LayoutManager.LightSeldenorBlue;

			rowGrid.Children.Add(new Label { VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(6, 0, 0, 0), FontSize = fontsize }
				.Invoke(s => s.SetBinding(Label.TextProperty, new Binding("TEXT"))), 0, 0);
			rowGrid.Children.Add(new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = fontsize }
				.Invoke(s => s.SetBinding(Label.TextProperty, new Binding("EINH"))), 1, 0);
			rowGrid.Children.Add(new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.EndAndExpand, FontSize = fontsize }
				.Invoke(s => s.SetBinding(Label.TextProperty, new Binding("MENGE_TOTAL"))), 2, 0);

			// Unlike the page constructor, this checks for a null rapport; with no rapport no
			// delete button is shown.
			if(Controllers.AppManager.RapportManager.EditRapport != null
				&& !Controllers.AppManager.RapportManager.EditRapport.ABGEGEBEN)
			{
				var del = new Button { Text = "X", TextColor = Color.Red, HorizontalOptions = LayoutOptions.End, FontSize = fontsize, VerticalOptions = LayoutOptions.FillAndExpand, BorderWidth = 0d };
				// Binding "." hands the header's whole binding context to the button, which the
				// click handler reads back.
				del.SetBinding(Button.CommandParameterProperty, new Binding("."));
				del.Clicked += (sender, e) =>
				{
					// Assumes the header's binding context is a RapportDetailMaterial. The object
					// removes itself from the list referenced by its own MaterialList property.
					var material = (RapportDetailMaterial)((Button)sender).CommandParameter;
					material.MaterialList.Remove(material);
				};

				rowGrid.Children.Add(del, 3, 0);
			}

			this.View = rowGrid;
		}
	}

	class RapportMaterialVorgangViewModel : ViewCell
	{
		public RapportMaterialVorgangViewModel()
		{
			var fontsize = 12;
			var rowGrid = new Grid()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0,0,0,0),
				ColumnSpacing = 0,
				RowSpacing = 0
			};
			rowGrid.RowDefinitions.Add(new RowDefinition
			{
				Height = DeviceManager.CellRowHeight
			});
			// Fixed 54 units for the code, a star column for the text and 70 units for the
			// quantity Entry.
			rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(54, GridUnitType.Absolute) });
			rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute) });

			// The converter gets the grid's background colour as it stands before this binding as
			// its parameter.
			rowGrid.SetBinding(VisualElement.BackgroundColorProperty,
							new Binding("REG_VORG", converter: new RegVorgToBackgroundColorConverter(), converterParameter: rowGrid.BackgroundColor));

			rowGrid.Children.Add(
					new Label
					{
						HorizontalOptions = LayoutOptions.StartAndExpand,
						FontSize = fontsize,
						VerticalTextAlignment = TextAlignment.Center,
						Margin = new Thickness(6, 0, 0, 0)
					}
				.Invoke(s => s.SetBinding(Label.TextProperty, new Binding("NK_CODE"))), 0, 0);
			rowGrid.Children.Add(
					new Label
					{
						HorizontalOptions = LayoutOptions.StartAndExpand,
						FontSize = fontsize,
						VerticalTextAlignment = TextAlignment.Center,
					}
				.Invoke(s => s.SetBinding(Label.TextProperty, new Binding("NK_TEXT"))), 1, 0);
			// MENGE is converted through DoubleConverter both ways, since an Entry's Text binding
			// is two-way by default.
			rowGrid.Children.Add(
					new Entry
					{
						HorizontalOptions = LayoutOptions.EndAndExpand,
						HorizontalTextAlignment = TextAlignment.End,
						WidthRequest = 70,
						FontSize = fontsize,
						Keyboard = Keyboard.Numeric				
					}
				.Invoke(s => s.SetBinding(Entry.TextProperty, new Binding("MENGE", converter: new DoubleConverter())))
			.Invoke(s =>
			{
				// The Entry is disabled only when a rapport exists and is ABGEGEBEN. With no
				// rapport it stays editable.
				if (Controllers.AppManager.RapportManager.EditRapport != null
				&& Controllers.AppManager.RapportManager.EditRapport.ABGEGEBEN)
				{
					s.IsEnabled = false;
				}
			}), 2, 0);

			this.View = rowGrid;

		}
	}
}
