// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication makes the app the
// current one and starts it, sends Sleep when the activity stops and Resume when it is restarted, and shows
// the pages' DisplayAlert as Android alert dialogs.
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            Xamarin.Forms.Application.Current = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => ShowAlert(arguments));
            application.SendStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            Xamarin.Forms.Application.Current?.SendSleep();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            Xamarin.Forms.Application.Current?.SendResume();
        }

        void ShowAlert(AlertArguments arguments)
        {
            var builder = new AlertDialog.Builder(this).SetTitle(arguments.Title).SetMessage(arguments.Message);
            if (arguments.Accept != null)
            {
                builder.SetPositiveButton(arguments.Accept, (s, e) => arguments.SetResult(true));
            }

            builder.SetNegativeButton(arguments.Cancel, (s, e) => arguments.SetResult(false));
            builder.Show();
        }
    }
}
