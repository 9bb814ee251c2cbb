/*
 * Builds, in code, the row view for a time-recording entry. The view is a one-row grid with an
 * error-symbol cell, then From, To, wage type and duration cells, separated by thin dividers. A
 * multi-binding converter sets its background from IsForeign, OverlappingItem and IsPause. Every
 * binding reads from the row's inherited binding context, except the error tap command, which
 * reaches the list's view model through collectionView. Resources are looked up in the page's
 * dictionary first and then in the application's.
 */
using LeistungApp.Controls;
using LeistungApp.Effects;
using LeistungApp.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.RapportEdit.TimeRecordingEditor
{
    public partial class TimeRecordingEditorPage : BaseContentPage
    {
        public TimeRecordingEditorPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grid gets no binding context of its own, so each binding path below names a member
        /// of the item the row is shown for.
        /// </summary>
        private object CreateForeignTimeRecordingItemView()
        {
            var grid = new Grid();

            var backgroundBinding = new MultiBinding
            {
                Converter = (IMultiValueConverter)FindStaticResource("TimeRecordingBackgroundColorConverter")
            };
            // The converter receives values in the order they are added here: IsForeign,
            // OverlappingItem, IsPause.
            backgroundBinding.Bindings.Add(new Binding("IsForeign"));
            backgroundBinding.Bindings.Add(new Binding("OverlappingItem"));
            backgroundBinding.Bindings.Add(new Binding("IsPause"));
            grid.SetBinding(VisualElement.BackgroundColorProperty, backgroundBinding);

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Nine columns: a fixed 42-unit error cell, 1-unit divider columns at 1, 3, 5 and 7,
            // and four Star columns that share the remaining width equally. For example, a
            // 346-unit row leaves 346 - 42 - 4 = 300, which gives 75 per value column.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(42) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var errorLabel = new ExtendedLabel
            {
                Margin = new Thickness(6, 0, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(errorLabel, 0);
            Grid.SetColumn(errorLabel, 0);
            errorLabel.SetBinding(Label.TextProperty,
                new Binding("HasError", converter: (IValueConverter)FindStaticResource("ErrorStatusToSymbol")));
            errorLabel.SetBinding(Label.TextColorProperty,
                new Binding("HasError", converter: (IValueConverter)FindStaticResource("ErrorStatusToColor")));
            errorLabel.SetBinding(Label.FontFamilyProperty,
                new Binding("HasError", converter: (IValueConverter)FindStaticResource("ErrorStatusToFont")));
            // The label reacts to taps only while HasError is true.
            errorLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("HasError"));
            // The command is taken from collectionView's BindingContext rather than from the row
            // item, which has no such command path.
            errorLabel.SetBinding(ExtendedLabel.TapCommandProperty,
                new Binding("BindingContext.ShowEntryErrorCommand", source: collectionView));
            // The "." path passes the row item itself, so the command knows which entry's error to
            // show.
            errorLabel.SetBinding(ExtendedLabel.TapCommandParameterProperty, new Binding("."));
            errorLabel.Effects.Add(new TransparentSelectableEffect
            {
                IsBorderless = true,
                Color = (Color)FindStaticResource("ColorEffectRipple")
            });
            grid.Children.Add(errorLabel);

            grid.Children.Add(CreateDivider(1));

            var fromLabel = CreateValueLabel(2);
            // The colon is escaped because an unescaped colon is not literal in a custom format. A
            // value of 7 hours 5 minutes shows as 07:05.
            fromLabel.SetBinding(Label.FormattedTextProperty, new Binding("From", stringFormat: "{0:hh\\:mm}"));
            grid.Children.Add(fromLabel);

            grid.Children.Add(CreateDivider(3));

            var toLabel = CreateValueLabel(4);
            toLabel.SetBinding(Label.FormattedTextProperty, new Binding("To", stringFormat: "{0:hh\\:mm}"));
            grid.Children.Add(toLabel);

            grid.Children.Add(CreateDivider(5));

            var wageTypeLabel = CreateValueLabel(6);
            wageTypeLabel.SetBinding(Label.TextProperty, new Binding("WageTypeStr"));
            grid.Children.Add(wageTypeLabel);

            grid.Children.Add(CreateDivider(7));

            var durationLabel = CreateValueLabel(8);
            // The 6-unit right inset matches the error label's 6-unit left inset, so both row ends
            // are padded equally.
            durationLabel.Margin = new Thickness(0, 0, 6, 0);
            durationLabel.SetBinding(Label.TextProperty, new Binding("DurationStr"));
            grid.Children.Add(durationLabel);

            return grid;
        }

        /// <summary>
        /// Margin, height and color come from shared resources; the width comes from the 1-unit
        /// column the divider is placed in.
        /// </summary>
        private BoxView CreateDivider(int column)
        {
            var divider = new BoxView
            {
                Margin = (Thickness)FindStaticResource("MarginDivider"),
                HeightRequest = (double)FindStaticResource("HeightDivider"),
                Color = (Color)FindStaticResource("ColorEffectBorder")
            };
            Grid.SetRow(divider, 0);
            Grid.SetColumn(divider, column);
            return divider;
        }

        /// <summary>
        /// Gives value cells a common small font and vertical centering; callers add the binding
        /// and any margin afterwards.
        /// </summary>
        private Label CreateValueLabel(int column)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            return label;
        }

        /// <summary>
        /// A page-level key shadows an application key of the same name. If neither dictionary has
        /// the key, the application indexer throws instead of returning null, and a wrong type
        /// fails at the caller's cast.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
