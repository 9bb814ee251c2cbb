/*
 * Code-behind for a Xamarin.Forms ContentPage whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordResetPage : ContentPage
    {
        public PasswordResetPage()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
