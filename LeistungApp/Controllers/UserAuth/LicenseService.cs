using System;
using System.Threading.Tasks;
using LeistungApp.Controllers.API;
using LeistungApp.Models;
using QuareVio.Login;

namespace LeistungApp.Controllers.UserAuth
{
    public class LicenseService : ILicenseService
    {
        private const string WEBSERVICE_URL_SINFOSERVICE_SELDENOR = "https://licenseinfo.example/";

        private readonly IHttpClientService _httpClientService;

        public LicenseService(IHttpClientService httpClientService)
        {
            _httpClientService = httpClientService;
        }

        /// <summary>
        /// Performs a query of the license information for a user.
        /// </summary>
        /// <param name="login">Login item</param>
        /// <returns>License optional object</returns>
        public Task<SeldenorUserLicense> GetLicenseInfosAsync(LoginItem login)
        {
            // The null check runs inside the task, so a null login shows up as a faulted task and
            // not as a synchronous throw.
            return Task.Run(async () =>
            {
                if (login == null)
                {
                    throw new ArgumentNullException(nameof(login));
                }

                try
                {
                    // The customer number and the user GUID are inserted into the path without
                    // escaping.
                    var uri = new Uri(WEBSERVICE_URL_SINFOSERVICE_SELDENOR + "workspace/" + login.KundenNr + "/" + login.SeldenorUserGuid + "/Licenseinfos");
                    return await _httpClientService.PerformGetAsync<SeldenorUserLicense>(uri, null, null, true);
                }
                catch (Exception ex)
                {
                }

                return null;
            });
        }
    }

    public static class SeldenorUserLicenseExtensions
    {
        /// <summary>
        /// Checks if the given user has any needed license to use the Leistungen-App
        /// </summary>
        /// <returns>true if user has any needed right license</returns>
        public static bool HasAnyNeededRight(this SeldenorUserLicense self, LoginItem login)
        {
            // A null license denies access even for demo users, because the demo check below is
            // never reached.
            if (self == null || login == null)
            {
                return false;
            }

            return self.HasAnyNeededRight() || login.IsDemoUser();
        }

        /// <summary>
        /// Checks if user has any needed license to use the Leistungen-App
        /// </summary>
        /// <returns>true if user has any needed right license</returns>
        public static bool HasAnyNeededRight(this SeldenorUserLicense self)
        {
            return self.HasUserLicense("V_INPUT_WR_APP");
        }

        public static bool HasUserLicense(this SeldenorUserLicense self, string appID)
        {
            if (self == null)
            {
                return false;
            }

            // When the server sets this flag, every app ID counts as licensed.
            if (self.data.ignoreAppLicenses)
            {
                return true;
            }

            // The match is exact and case-sensitive. This assumes data and appIDs are non-null
            // whenever the license object exists.
            AppID appId = self.data.appIDs.Find(x => x.appID.Equals(appID));
            if (appId != null)
            {
                return true;
            }

            return false;
        }
    }
}
