/*
 * Sets up the Xamarin.Forms application. On construction it wires an alert listener, sets the
 * resource culture, resolves the database, dialog and auth services from SeldenorIoC, applies
 * shared styles and opens a login page inside a NavigationPage. Start and resume each subscribe to
 * database errors and revalidate saved credentials, and sleep unsubscribes, so one error
 * subscription exists per active period. Losing authentication or failing revalidation both hand a
 * new LoginPage to ViewModelExtensions.SetRootPage, and database errors appear as one error toast
 * at a time.
 */
using System;
using System.Threading.Tasks;

using Acr.UserDialogs;

using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Controllers.Database;
using LeistungApp.Controllers.UserAuth;
using LeistungApp.Extentions;
using LeistungApp.Localization;
using LeistungApp.Models.Credentials;
using LeistungApp.Resources;
using LeistungApp.Views.Login;

using SimpleInjector;

using SQLite;

using Xamarin.Forms;

using QuareVio.Messages;

namespace LeistungApp
{
    public class App : Application
    {
        private readonly IDatabaseService _databaseService;
        private readonly IUserDialogs _userDialogs;
        private readonly IUserAuthService _userAuthService;

        /// <summary>
        /// Handle of the error toast now shown; HandleSQLiteError disposes it before showing
        /// another, so toasts do not stack up.
        /// </summary>
        private IDisposable _lastToast;

        public App()
        {
            // From here on, every AlertMessage published to MessagingCenter under its key is shown
            // as an alert dialog.
            RegisterMessagesListener();

            // On WinPhone and Windows the resource culture is left unset; on every other platform
            // it follows the locale adapter.
            if (!Device.RuntimePlatform.Equals("WinPhone") && !Device.RuntimePlatform.Equals("Windows"))
            {
                AppResources.Culture = SeldenorIoC.Container.GetInstance<ILocaleAdapter>().CurrentCultureInfo;
            } 

            // SeldenorIoC.Init must have run before App is constructed, or these lookups fail.
            _databaseService = SeldenorIoC.Container.GetInstance<IDatabaseService>();
            _userDialogs = SeldenorIoC.Container.GetInstance<IUserDialogs>();
            _userAuthService = SeldenorIoC.Container.GetInstance<IUserAuthService>();

            // This subscription is never removed, unlike the database error handler, which the
            // lifecycle methods add and remove.
            _userAuthService.AuthenticationChanged += OnUserAuthenticationChanged;

            SetResourceDictionary();

            DeviceManager.Init();

            // The app always begins at a login page with an Unknown validation result; the
            // revalidation in OnStart may later replace it.
            MainPage = new NavigationPage(new LoginPage(CredentialsValidationResult.Unknown));
        }
        private void RegisterMessagesListener()
        {
            // Only Title and Message are read and Type is ignored, so toast and snack messages
            // also appear as an alert with the default OK text.
            MessagingCenter.Subscribe<QuareVio.Messages.AlertMessage>(this, QuareVio.Messages.AlertMessage.Key, message =>
            {
                UserDialogs.Instance.Alert(new AlertConfig
                {
                    Title = message.Title,
                    OkText = AlertConfig.DefaultOkText,
                    Message = message.Message
                });
            });
        }
        
        private void SetResourceDictionary()
        {
            var navigationPageStyleResource = new ResourceDictionary();
            Style navPageStyle = new Style(typeof(NavigationPage))
            {
                Setters =
                {
                    new Setter{Property = NavigationPage.BarTextColorProperty, Value = Color.FromHex("#ffffff")},
                    new Setter{Property = NavigationPage.BarBackgroundColorProperty, Value = Color.FromHex("#1c88c9")}
                }
            };            

            // A Style added without a key is implicit, so it applies to every NavigationPage.
            navigationPageStyleResource.Add(navPageStyle);

            navigationPageStyleResource.MergedDictionaries.Add(new Colors());
            navigationPageStyleResource.MergedDictionaries.Add(new Fonts());
            
            // This replaces the whole application dictionary, so any resources set earlier on
            // Current are dropped.
            Current.Resources = navigationPageStyleResource;
        }

        /// <summary>
        /// There are three cases: running with isCancel shows a cancellable loading dialog, running
        /// without it shows a plain one, and not running hides it. isCancel has no effect when
        /// isRunning is false.
        /// </summary>
        public static void ShowLoading(bool isRunning, string sText = "", bool isCancel = false)
        {
            if (isRunning)
            {
                if (isCancel)
                {
                    UserDialogs.Instance.Loading(sText, async () =>
                    {
                        // Cancel pops the top modal page only when more than one is on the modal
                        // stack; a count of 2 pops one and leaves 1.
                        if (Application.Current.MainPage.Navigation.ModalStack.Count > 1)
                        {
                            await Application.Current.MainPage.Navigation.PopModalAsync();
                        }

                        UserDialogs.Instance.Loading().Hide();
                    });
                }
                else
                {
                    UserDialogs.Instance.ShowLoading(sText);
                }
            }
            else 
            {
                UserDialogs.Instance.HideLoading();
            }
		}

		protected override void OnStart()
        {
            base.OnStart();
            SubscribeToEvents();
            // The returned task is not awaited here, so OnStart returns before the credential
            // check completes.
            RevalidateCredentialsAsync().DiscardTask();
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            // Removing the handler on sleep balances the add in OnStart and OnResume. Without it,
            // each resume would add another copy and one error would raise several toasts.
            UnsubscribeFromEvents();
        }

        protected override void OnResume()
        {
            base.OnResume();
            SubscribeToEvents();
            RevalidateCredentialsAsync().DiscardTask();
        }

        private void SubscribeToEvents()
        {
            _databaseService.Error += HandleSQLiteError;
        }

        private void UnsubscribeFromEvents()
        {
            _databaseService.Error -= HandleSQLiteError;
        }

        private void HandleSQLiteError(object sender, System.IO.ErrorEventArgs e)
        {
            // The previous toast is dismissed on any error, but a new one is shown only for a
            // SQLiteException; other exceptions just clear it.
            _lastToast?.Dispose();
            if (e.GetException() is SQLiteException ex)
            {
                _lastToast = _userDialogs.ErrorToast(string.Format(AppResources.AppErrorDatabaseFailed, ex.Message));
            }
        }

        private void OnUserAuthenticationChanged(object sender, AuthenticationEventArgs e)
        {
            // Only a change to unauthenticated acts; becoming authenticated does nothing here.
            if (!e.IsAuthenticated)
            {
                ViewModelExtensions.SetRootPage(null, new LoginPage(CredentialsValidationResult.Unknown), true);
            }
        }

        private async Task RevalidateCredentialsAsync()
        {
            var credentialsValidationResult = await _userAuthService.ValidateSavedCredentialsAsync();

            // When the validation data calls for logout, a loading dialog wraps the logout, and
            // the new login page receives that same validation result.
            if (credentialsValidationResult.Data.ShouldLogOut())
            {
				_userDialogs.ShowLoading(AppResources.SettingsPageDialogLoggingOut);
				_userAuthService.Logout();
				_userDialogs.HideLoading();
                ViewModelExtensions.SetRootPage(null, new LoginPage(credentialsValidationResult.Data), true);
            }
        }
    }
}
