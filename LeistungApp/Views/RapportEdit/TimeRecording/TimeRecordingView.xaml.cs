/*
 * Code-behind for a XAML-compiled content view whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.RapportEdit.TimeRecording
{
    [XamlCompilation(XamlCompilationOptions.Compile), Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class TimeRecordingView : ContentView
    {
        public TimeRecordingView()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
