/*
 * Holds the signed-in user and notifies listeners through AuthenticationChanged when sign-in or
 * logout changes it. SetCurrentUser finds or creates the local User row by customer number, domain
 * and username, copies the app credentials and service URL onto it, and stamps the
 * credential-check time. ValidateSavedCredentialsAsync, only once 24 hours have passed since that
 * stamp, logs in again with the stored credentials, checks the result, fetches the license through
 * ILicenseService and reports one CredentialsValidationResult. Logout flushes the settings adapter
 * and clears the user.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using LeistungApp.Adapters;
using LeistungApp.Controllers.Database;
using LeistungApp.Models;
using LeistungApp.Models.API;
using LeistungApp.Models.Credentials;
using SQLite;
using QuareVio.Lib;
using QuareVio.Login;
using QuareVio.Model;
using User = LeistungApp.Models.User;

namespace LeistungApp.Controllers.UserAuth
{
    public class UserAuthService : IUserAuthService
    {
        private readonly IDatabaseService _databaseService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ILicenseService _licenseService;
        private readonly INetworkStatsAdapter _networkStatsAdapter;

        public event EventHandler<AuthenticationEventArgs> AuthenticationChanged;

        /// <summary>
        /// Set only by SetCurrentUser and cleared by Logout; IsAuthenticated is just a null check
        /// on it.
        /// </summary>
        public User CurrentUser { get; private set; }

        public bool IsAuthenticated => CurrentUser != null;

        public UserAuthService(IDatabaseService databaseService,
            ISettingsAdapter settingsAdapter,
            ILicenseService licenseService,
            INetworkStatsAdapter networkStatsAdapter)
        {
            _databaseService = databaseService;
            _settingsAdapter = settingsAdapter;
            _licenseService = licenseService;
            _networkStatsAdapter = networkStatsAdapter;
        }

        private void RaiseAuthenticationChanged(bool isAuthenticated)
        {
            // Handlers run synchronously on the caller's thread, after both callers have already
            // updated CurrentUser.
            AuthenticationChanged?.Invoke(this, new AuthenticationEventArgs(isAuthenticated));
        }

        public void SetCurrentUser(LoginItem login)
        {
            if (login == null)
            {
                throw new ArgumentNullException(nameof(login));
            }

            // If no row matches, a row with only these three fields is inserted and read back; if
            // that still yields nothing, the method returns without changing CurrentUser or
            // raising the event.
            User user = GetUser(login.KundenNr, login.Domain, login.Username);
            if (user == null)
            {
                AddUser(login.KundenNr, login.Domain, login.Username);
                user = GetUser(login.KundenNr, login.Domain, login.Username);
            }

            if (user == null)
            {
                return;
            }

            user.AppLogin = login.AppLogin;
            user.AppPassword = login.AppPassword;
            user.SeldenorWebserviceURI = login.SeldenorWebserviceURL;
            
            // Stamping the time here makes ValidateSavedCredentialsAsync answer TooEarly for the
            // next 24 hours after a fresh sign-in.
            _settingsAdapter.LastCredentialsCheckUtc = DateTime.UtcNow;

            CurrentUser = user;

            RaiseAuthenticationChanged(true);
        }

        /// <summary>
        /// Revalidates the saved credentials
        /// </summary>
        public async Task<ApiClientResponse<CredentialsValidationResult, string>> ValidateSavedCredentialsAsync()
        {
            if (!IsAuthenticated)
            {
                return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.NotAuthenticated);
            }

            DateTime utcNow = DateTime.UtcNow;

            // Example: a check stamped at 08:00 UTC gives TooEarly until 08:00 the next day; at
            // exactly 24 hours the difference is not less than the limit, so validation proceeds.
            if (utcNow - _settingsAdapter.LastCredentialsCheckUtc < TimeSpan.FromHours(24))
            {
                return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.TooEarly);
            }

            string login = CurrentUser.AppLogin;
            string password = CurrentUser.AppPassword;

            try
            {
                // Times only the login request inside the task; the elapsed time is logged further
                // down only after the login result has passed IsLoginResultValid.
                var measurer = new Stopwatch();

                var result = await Task.Run(async () =>
                {
                    measurer.Start();
                    var userLoginResponse = await UserHelpers.Login(login, password);
                    measurer.Stop();
                    return userLoginResponse;
                });

                if (result == null)
                {
                    return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.Failed);
                }

                var isSeldenorAuthValid = await Task.Run(() => IsLoginResultValid(result));
                if (!isSeldenorAuthValid)
                {
                    return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.InvalidUsernamePassword);
                }

                _networkStatsAdapter.LogNetworkCall("UserAuthService.Login", measurer.ElapsedMilliseconds);
                
                QuareVio.Model.User user = result.data;
                // Username, customer number and service URL come from the fresh login response,
                // while domain and app credentials are kept from CurrentUser; the license lookup
                // uses this item.
                var loginItem = new LoginItem
                {
                    Username = user.username,
                    KundenNr = user.adrnr.ToString(),
                    Domain = CurrentUser.Domain,
                    SeldenorWebserviceURL = user.dblibWebSrvcURI,
                    AppLogin = CurrentUser.AppLogin,
                    AppPassword = CurrentUser.AppPassword
                };

                var license = await Task.Run(async () =>
                {
                    return await _licenseService.GetLicenseInfosAsync(loginItem);
                });

                if (license == null)
                {
                    return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.Failed);
                }

                // HasAnyNeededRight also returns true for demo users or when the license sets
                // ignoreAppLicenses.
                if (!license.HasAnyNeededRight(loginItem))
                {
                    return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.InvalidLicense);
                }

                // The stamp advances only on Valid, so every other outcome leaves the next call
                // free to retry at once.
                _settingsAdapter.LastCredentialsCheckUtc = utcNow;
                return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.Valid);
            }
            catch (Exception ex)
            {
                // Any exception becomes a response built from its message instead of a validation
                // result.
                return new ApiClientResponse<CredentialsValidationResult, string>(ex.Message);
            }
        }

        public void Logout()
        {
            // CurrentUser is cleared before the event is raised, so handlers already see
            // IsAuthenticated as false.
            _settingsAdapter.Flush();
            CurrentUser = null;
            RaiseAuthenticationChanged(false);
        }

        private bool IsLoginResultValid(UserLoginResponse result)
        {
            // A missing or empty domains list counts as invalid even when isSuccess is true.
            return result != null && result.isSuccess && result.data != null && (result.data.domains?.Any() ?? false);
        }

        private User GetUser(string sKundenNr, string sDomain, string sUsername)
        {
            return _databaseService.RunInContext(sqlite =>
            {
                // All three fields must match exactly; FirstOrDefault gives null when no row does.
                return sqlite.Table<User>().FirstOrDefault(t => t.Username == sUsername && t.KundenNr == sKundenNr && t.Domain == sDomain);
            }, nameof(GetUser));
        }

        private void AddUser(string sKundenNr, string sDomain, string sUsername)
        {
            _databaseService.RunInContext(sqlite =>
            {
                User user = new User()
                {
                    KundenNr = sKundenNr,
                    Domain = sDomain,
                    Username = sUsername
                };
                return sqlite.Insert(user);
            }, nameof(AddUser));
        }
    }
}
