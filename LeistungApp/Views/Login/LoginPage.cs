/*
 * Login screen that passes a credentials validation result (Unknown by default) to its base page,
 * loads the logo from an embedded resource, and on iOS alone adjusts the entry heights and the
 * button frame's shadow.
 */
namespace LeistungApp.Views.Login
{
    using LeistungApp.Models.Credentials;
    using LeistungApp.Views.Base;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BaseContentPage<CredentialsValidationResult> {

        public LoginPage(CredentialsValidationResult parametr = CredentialsValidationResult.Unknown) : base(parametr)
        {
            // Must run first because it creates the named XAML elements used below.
            this.InitializeComponent();

            // The string must exactly match the embedded resource's manifest name.
            this.seldenorImage.Source = Xamarin.Forms.ImageSource.FromResource("LeistungApp.Resources.sorbalogo.png");
            // On any other platform the XAML values stay unchanged.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.usernameEntry.HeightRequest = 28;
                this.passwordEntry.HeightRequest = 28;
                this.loginButtonFrame.HasShadow = true;
            }
        }
    }
}
