/*
 * The launcher activity registers the ExtendedEntry renderer for the whole assembly, then starts
 * Xamarin.Forms and loads App. Forms.Init must run after the base OnCreate and before
 * LoadApplication.
 */
using Android.App;
using Android.OS;
using Seldenor.FormsKit;
using Seldenor.FormsKit.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(ExtendedEntryRenderer))]

namespace LeistungApp.Droid
{
    [Activity(MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
    }
}
