/*
 * Static calls to the login and password-reset endpoints. Each builds a JSON body from a request
 * model, posts it through the IHttpClientService resolved from SeldenorIoC, and returns the
 * deserialized response. Both run on the thread pool via Task.Run and catch every exception. They
 * write its message to debug output and return null, so callers must treat null as failure.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using LeistungApp;
using LeistungApp.Controllers.API;

using Newtonsoft.Json;

using QuareVio.Model;

namespace QuareVio.Lib
{
    public class UserHelpers
    {
        public const string MYSORBA_LOGIN_URI = "https://login.example/authentication/login";
        /// <summary>
        /// PasswordLost appends its operation name to this base, which ends in a slash.
        /// </summary>
        public const string MYSORBA_SINFOSERVICE_URI = "https://authservice.example:443/authentication/";

        /// <summary>
        /// Resolved on every use, so SeldenorIoC.Init must have run before any call.
        /// </summary>
        private static IHttpClientService HttpClientService
        {
            get => SeldenorIoC.Container.GetInstance<IHttpClientService>();
        }

      public static Task<UserLoginResponse> Login(string username, string password) => Task.Run(async () =>
        {
            try
            {
                Uri uri = new Uri(MYSORBA_LOGIN_URI);

                var jsonCont = JsonConvert.SerializeObject(new UserLoginRequest()
                {
                    username = username,
                    password = password
                });
                var content = new StringContent(jsonCont, Encoding.UTF8, "application/json");

                // Any exception here, whether from the URI, the serialization or the post, ends in
                // the catch below and yields null.
                return await HttpClientService.PerformPostAsync<UserLoginResponse>(uri, content, null, (HttpClientContentHandlerErrorDelegate)null);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                           ERROR {0}", ex.Message);
            }
            return null;
        });

        public static Task<StandardResponse> PasswordLost(string username) => Task.Run(async () =>
        {
          try
          {
              Uri uri = new Uri(MYSORBA_SINFOSERVICE_URI+"PWResetRequest");

              // send2sms is not set, so it is serialized with its default of false.
              var jsonCont = JsonConvert.SerializeObject(new UserPasswordLostRequest()
              {
                  userName_or_email = username,
              });
              var content = new StringContent(jsonCont, Encoding.UTF8, "application/json");

              return await HttpClientService.PerformPostAsync<StandardResponse>(uri, content, null, (HttpClientContentHandlerErrorDelegate)null);
          }
          catch (Exception ex)
          {
            Debug.WriteLine(@"                           ERROR {0}", ex.Message);
          }
            return null;
        });
    }
}
