/*
 * Backs the password-reset page: the reset command is enabled only once the username is long
 * enough. Executing it calls UserHelpers.PasswordLost and reports success or failure in a fixed
 * German alert, with IsLoading set around the request.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;
using QuareVio.Lib;
using QuareVio.Login;
using QuareVio.Model;

namespace LeistungApp.Views.Login
{
    public class PasswordResetViewModel : ViewModelBase
    {
        private string _username;
        private ICommand _passwordResetCommand;

        public PasswordResetViewModel(IUserDialogs userDialogs) : base(userDialogs)
        {
        }

        public string Username
        {
            get => _username;
            set
            {
                // Each username change re-evaluates CanExecute so the bound button follows
                // IsPasswordResetEnabled.
                if(SetProperty(ref _username, value))
                {
                    ((Command)PasswordResetCommand)?.ChangeCanExecute();
                }
            }
        }

        /// <summary>
        /// At least four characters are required, one more than the login page needs; "abc" keeps
        /// the command disabled, "abcd" enables it.
        /// </summary>
        public bool IsPasswordResetEnabled => !string.IsNullOrEmpty(Username) && Username.Length >= 4;

        public ICommand PasswordResetCommand => _passwordResetCommand ?? (_passwordResetCommand = new Command(PasswordResetExecute, () => IsPasswordResetEnabled));

        private async void PasswordResetExecute()
        {
            IsLoading = true;
            var result = await UserHelpers.PasswordLost(Username);
            // A null result is treated the same as an unsuccessful one and shows the failure
            // alert.
            if(result != null && result.isSuccess)
            {
                UserDialogs.Alert(new AlertConfig
                {
                    Title = "Erfolgreich", OkText = AlertConfig.DefaultOkText,
                    Message = "Passwort erfolgreich zurückgesetzt. Sie haben ein E-Mail mit weiteren Informationen erhalten"
                });
            }
            else
            {
                UserDialogs.Alert(new AlertConfig
                {
                    Title = "Fehlgeschlagen",
                    OkText = AlertConfig.DefaultOkText,
                    Message = "Passwort zurücksetzen fehlgeschlagen!"
                });
            }
            IsLoading = false;
        }
    }
}
