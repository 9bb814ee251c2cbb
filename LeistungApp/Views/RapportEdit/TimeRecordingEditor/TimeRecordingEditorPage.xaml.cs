/*
 * Provides a page for editing time recordings for one report and employee. The constructor copies
 * the page's resources into the application's, sets a template selector that chooses between
 * default and foreign row views, and then prepares the view model. On phones, each new positive
 * size re-pads the main layout using the device's safe-area insets.
 */
using LeistungApp.Models;
using LeistungApp.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.RapportEdit.TimeRecordingEditor
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeRecordingEditorPage : BaseContentPage
    {
        /// <summary>
        /// These hold the last size handled, so padding is recomputed only when the size changes.
        /// </summary>
        private double _lastWidth = 0;
        private double _lastHeight = 0;

        private TimeRecordingEditorViewModel ViewModel => (TimeRecordingEditorViewModel) BindingContext;

        public TimeRecordingEditorPage(Rapport report, RapportDetailPersonal employee)
        {
            InitializeComponent();

            // The rows are built in code; CreateTimeRecordingItemView finds this page's resources only in the application's.
            foreach (var key in Resources.Keys)
                Application.Current.Resources[key] = Resources[key];
            collectionView.ItemTemplate = new TimeRecordingItemTemplateSelector
            {
                Default = new DataTemplate(CreateTimeRecordingItemView),
                Foreign = new DataTemplate(CreateForeignTimeRecordingItemView),
            };

            // Prepare is skipped when BindingContext is null.
            ViewModel?.Prepare(report, employee);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Zero or negative sizes arrive before layout is known, so they are passed on without
            // updating the cached size.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                var safeAreaInsets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;

                var xIncrement = 12d;
                var yIncrement = 12d;

                // The top gets no inset. For example, left 44, right 44 and bottom 21 give padding
                // 56, 12, 56, 33.
                stackLayoutTotal.Padding = new Thickness(
                    xIncrement + safeAreaInsets.Left,  // left
                    yIncrement,                        // top
                    xIncrement + safeAreaInsets.Right, // right
                    yIncrement + safeAreaInsets.Bottom // bottom
                );
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
