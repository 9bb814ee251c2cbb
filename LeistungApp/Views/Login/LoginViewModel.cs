/*
 * Drives the login screen: it prefills credentials from stored settings, enables the login command
 * only for long enough input while nothing is loading, and alerts on appearing if the page was
 * opened with a failure reason. Login authenticates through UserHelpers.Login, checks the
 * web-service URI and domains, and asks the user to pick a domain when there are several. It then
 * fetches license info and requires at least one needed right. Only after all checks pass does
 * OnLoginContinuation set the current user on the auth and REST services and replace the root page
 * with MainPage. Every failure path goes through ShowLoginError, which clears IsLoading before
 * alerting.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Controllers.UserAuth;
using LeistungApp.Extentions;
using LeistungApp.Localization;
using LeistungApp.Models.Credentials;
using LeistungApp.Views.MasterPage;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using QuareVio.Lib;
using QuareVio.Login;
using QuareVio.Model;

namespace LeistungApp.Views.Login
{
    /// <summary>
    /// The generic argument is the navigation parameter: the reason the page was shown, delivered
    /// through PrepareExecute.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LoginViewModel : ViewModelBase<CredentialsValidationResult>
    {
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly IUserAuthService _userAuthService;
        private readonly IRestService _restService;
        private readonly ILicenseService _licenseService;

        private CredentialsValidationResult _reason;
        private string _username;
        private string _password;
        private bool _rememberLogin;
        private bool _isLoading;
        private ICommand _passwordResetCommand;
        private ICommand _loginCommand;

        public LoginViewModel
        (
            IUserDialogs userDialogs,
            ISettingsAdapter settingsAdapter,
            IUserAuthService userAuthService,
            IRestService restService,
            ILicenseService licenseService
        ) : base(userDialogs)
        {
            _settingsAdapter = settingsAdapter;
            _userAuthService = userAuthService;
            _restService = restService;
            _licenseService = licenseService;

            // Assigning through the properties instead of the fields raises change notifications
            // and re-evaluates the login command, creating it lazily on first access.
            Username = _settingsAdapter.Username;
            Password = _settingsAdapter.Password;
            RememberLogin = _settingsAdapter.RememberLogin;
        }

        public string Username
        {
            get => _username;
            set
            {
                // Re-evaluating CanExecute on every edit lets the bound button enable as soon as
                // both fields are long enough.
                if(SetProperty(ref _username, value))
                {
                    ((Command)LoginCommand)?.ChangeCanExecute();
                }
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if(SetProperty(ref _password, value))
                {
                    ((Command)LoginCommand)?.ChangeCanExecute();
                }
            }
        }

        public bool RememberLogin
        {
            get => _rememberLogin;
            set => SetProperty(ref _rememberLogin, value);
        }

        public override bool IsLoading
        {
            get => _isLoading;
            set
            {
                // Loading is part of IsLoginEnabled, so toggling it disables the command while a
                // login is in flight and enables it again afterwards.
                if(SetProperty(ref _isLoading, value))
                {
                    ((Command)LoginCommand)?.ChangeCanExecute();
                }
            }
        }

        public ICommand PasswordResetCommand => _passwordResetCommand ?? (_passwordResetCommand = new Command(PasswordResetExecute));
        public ICommand LoginCommand => _loginCommand ?? (_loginCommand = new Command(LoginExecute, () => IsLoginEnabled));
        /// <summary>
        /// Both fields need at least three characters; for example user "abc" with password "xy"
        /// keeps the command disabled.
        /// </summary>
        public bool IsLoginEnabled => !string.IsNullOrEmpty(Username) && Username.Length >= 3 && !string.IsNullOrEmpty(Password) && Password.Length >= 3 && !IsLoading;

        protected override void PrepareExecute(CredentialsValidationResult parameter)
        {
            base.PrepareExecute(parameter);

            // The reason is only stored here; the alert waits for OnAppearingExecute, when the
            // page is visible.
            _reason = parameter;
        }

        protected override void OnAppearingExecute()
        {
            base.OnAppearingExecute();

            // Only the two failure reasons show a dialog; any other value, including Unknown,
            // shows nothing.
            switch(_reason)
            {
                case CredentialsValidationResult.InvalidUsernamePassword:
                    UserDialogs.AlertAsync(new AlertConfig
                    {
                        Title = AppResources.LoginPageDialogInvalidCredentialsTitle,
                        Message = AppResources.LoginPageDialogInvalidCredentialsMessage,
                        OkText = AppResources.LoginPageDialogInvalidCredentialsButton
                    });
                    break;
                case CredentialsValidationResult.InvalidLicense:
                    UserDialogs.AlertAsync(new AlertConfig
                    {
                        Title = AppResources.LoginPageDialogInvalidLicenseTitle,
                        Message = AppResources.LoginPageDialogInvalidLicenseMessage,
                        OkText = AppResources.LoginPageDialogInvalidLicenseButton
                    });
                    break;
            }

            // Resetting the reason makes the alert show once, not again each time the page
            // reappears.
            _reason = CredentialsValidationResult.Unknown;
        }

        private void PasswordResetExecute()
        {
            this.PushPage(new PasswordResetPage());
        }

        private async void LoginExecute()
        {
            IsLoading = true;

            try
            {
                var result = await UserHelpers.Login(Username, Password);
                if(result != null && result.isSuccess)
                {
                    // A successful response without a web-service URI still counts as a failure,
                    // since that URI is stored on the login item later.
                    if(string.IsNullOrEmpty(result.data?.dblibWebSrvcURI))
                    {
                        ShowLoginError(AppResources.LoginPageErrorWebServiceNotDefined);
                        return;
                    }

                    if(result.data != null && result.data.domains != null && result.data.domains.Count > 0)
                    {
                        // Settings are written before domain selection, so the remember choice
                        // persists even if the user cancels the sheet or the license check fails.
                        if(RememberLogin)
                        {
                            _settingsAdapter.Username = Username;
                            _settingsAdapter.Password = Password;
                            _settingsAdapter.RememberLogin = true;
                        }
                        else
                        {
                            _settingsAdapter.Username = string.Empty;
                            _settingsAdapter.Password = string.Empty;
                            _settingsAdapter.RememberLogin = false;
                        }

                        // A single domain is used directly without asking.
                        if(result.data.domains.Count == 1)
                        {
                            await TrySaveLoginInformationAsync(Username, Password, result.data, result.data.domains[0]);
                        }
                        else
                        {
                            // The sheet lists domain names; cancelling returns the cancel text,
                            // which the next check uses to skip login.
                            string selectedName = await UserDialogs.ActionSheetAsync(AppResources.LoginPageDialogSelectDomainTitle,
                                                                                     AppResources.LoginPageDialogSelectDomainButtonCancel, null, null,
                                                                                     result.data.domains.Select(next => next.Name).ToArray());
                            if(selectedName != AppResources.LoginPageDialogSelectDomainButtonCancel)
                            {
                                // Matching is by name, so if two domains share a name the first
                                // one is used.
                                Domain selectedDomain = result.data.domains.First(next => next.Name == selectedName);
                                await TrySaveLoginInformationAsync(Username, Password, result.data, selectedDomain);
                            }
                        }
                    }
                    else
                    {
                        ShowLoginError(AppResources.LoginPageErrorNoDomains);
                    }
                    // This return keeps the invalid-credentials message for null or unsuccessful
                    // results only; the finally block still clears IsLoading.
                    return;
                }

                ShowLoginError(AppResources.LoginPageErrorInvalidCredentials);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task TrySaveLoginInformationAsync(string appLogin, string appPassword, User user, Domain domain = null)
        {
            // Both callers pass a domain, whose Name is copied onto the login item here.
            var login = new LoginItem
            {
                Username = user.username,
                KundenNr = user.adrnr.ToString(),
                Domain = domain.Name,
                SeldenorWebserviceURL = user.dblibWebSrvcURI,
                AppLogin = appLogin,
                AppPassword = appPassword,
            };

            // Only the first GUID is used; with an empty list SeldenorUserGuid stays unset.
            if(user.guid.Count > 0)
            {
                login.SeldenorUserGuid = user.guid[0];
            }

            var response = await _licenseService.GetLicenseInfosAsync(login);
            // A missing payload or an unsuccessful response stops login with the license-fetch
            // error.
            if(response?.data == null || !response.isSuccess)
            {
                ShowLoginError(AppResources.ErrGetUserLicences);
                return;
            }

            if(response == null || !response.HasAnyNeededRight(login))
            {
                var message = AppResources.ErrLoginMissingAnyUserRight;
                // The resource text is formatted only when it contains a {0} placeholder;
                // otherwise it is shown unchanged.
                if(message.Contains("{0}"))
                {
                    message = string.Format(message, login.Username);
                }

                ShowLoginError(message);
                return;
            }

            OnLoginContinuation(login);
        }

        private void OnLoginContinuation(LoginItem login)
        {
            IsLoading = false;

            var needsToLoadMasterData = false;
            var domain = _settingsAdapter.Domain;
            // Master data must reload when no domain was stored or the chosen one differs; for
            // example stored "A" and login to "B" sets the flag and stores "B".
            if(domain == null || string.IsNullOrEmpty(domain) || !string.Equals(domain, login.Domain))
            {
                needsToLoadMasterData = true;
                _settingsAdapter.Domain = login.Domain;
            }

            // The auth service is set first because its CurrentUser is then passed to the REST
            // service.
            _userAuthService.SetCurrentUser(login);
            _restService.SetCurrentUser(_userAuthService.CurrentUser);

            // If the auth service does not report an authenticated user, the login page stays
            // without any message.
            if(_userAuthService.IsAuthenticated)
            {
                // The password autofill adapter from the container is committed once
                // authentication is confirmed.
                SeldenorIoC.Container.GetInstance<Seldenor.PasswordAutofill.Core.IPasswordAutofillAdapter>().Commit();
                var mainPage = new MainPage();
                // MainPage replaces the root before the master data refresh starts, using the flag
                // computed above.
                this.SetRootPage(mainPage, false);

                mainPage.RefreshMasterDataOnStartUp(needsToLoadMasterData);
            }
        }

        private void ShowLoginError(string message)
        {
            IsLoading = false;
            // A null message only clears IsLoading without showing an alert.
            if(message != null)
            {
                UserDialogs.Alert(new AlertConfig
                {
                    Title = AppResources.Login,
                    OkText = AlertConfig.DefaultOkText,
                    Message = message,
                });
            }
        }
    }
}
