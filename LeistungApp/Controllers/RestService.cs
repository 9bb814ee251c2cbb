/*
 * Wraps the web service's endpoints for server version, settings, master-data lists and rapport
 * upload. Each call runs on a thread-pool task and hands the HTTP work to the injected
 * IHttpClientService. SetCurrentUser stores the base URI, login, password and domain in fields
 * that later calls read, so it has to run before the data calls can build a valid address. The
 * private URL builder turns the stored base and domain into a webapi address with an sFunction
 * query naming the requested dataset. Failures are caught inside each task: loaders fall back to
 * an empty list or a default object, and the server version call falls back to null. The Projekte
 * loader also alerts the user, and the rapport commit reports errors through status code 99 on its
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using LeistungApp.Controllers.API;
using LeistungApp.Localization;
using LeistungApp.Models;
using LeistungApp.Models.WebService;
using Newtonsoft.Json;

namespace LeistungApp.Controllers
{
    public class RestService : IRestService
    {
        /// <summary>
        /// These four values come from the User given to SetCurrentUser and are read again on every
        /// request, so calls made before it, or after it was passed null, have no base address.
        /// </summary>
        private string seldenorWebserviceUri;
        private string seldenorUsername;
        private string seldenorPassword;
        private string seldenorDomain;
        private readonly IHttpClientService _httpClientService;

        public RestService(IHttpClientService httpClientService)
        {
            _httpClientService = httpClientService;
        }

        /// <summary>
        /// Unlike the other calls, this appends /webapi/version to the stored base URI as is,
        /// without the lowercasing, slash trimming or domain segment of SELDENORWebserviceURI, and
        /// sends no login or password; any exception leaves the result null.
        /// </summary>
        public Task<MySeldenorRestApiVersionResponse> GetServerVersionAsync()
        {
            return Task.Run(async () =>
            {
                MySeldenorRestApiVersionResponse myResponse = null;
                try
                {
                    Uri uri = new Uri(seldenorWebserviceUri + "/webapi/version");
                    myResponse = await _httpClientService.PerformGetAsync<MySeldenorRestApiVersionResponse>(uri, null, null, true);
                }
                catch (Exception)
                {
                }

                return myResponse;
            });
        }

        /// <summary>
        /// Loads the masterdata settings from SELDENOR webservice
        /// </summary>
        public Task<Settings> RefreshMasterDataSettings()
        {
            return Task.Run(async () =>
            {
                // Starts as an empty Settings that survives only if the request throws; otherwise
                // whatever PerformGetAsync returns replaces it.
                Settings settings = new Settings();

                try
                {
                    var uri = new Uri(SELDENORWebserviceURI("LEISTUNG_SETTINGS"));
                    settings = await _httpClientService.PerformGetAsync<Settings>(uri, seldenorUsername, seldenorPassword, true);
                }
                catch (Exception ex)
                {
                }

                return settings;
            });
        }

        /// <summary>
        /// Loads the Projekte from the SELDENOR webservice
        /// </summary>
        public Task<List<Projekt>> RefreshMasterDataProjekte()
        {
            return Task.Run(async () =>
            {
                List<Projekt> items = new List<Projekt>();
                // Set only when the GET throws, so the alert below is shown only on failure, and
                // items then stays the empty list.
                bool bShowErrorMsg = false;
                try
                {
                    var uri = new Uri(SELDENORWebserviceURI("LEISTUNG_PROJEKTE"));
                    items = await _httpClientService.PerformGetAsync<List<Projekt>>(uri, seldenorUsername, seldenorPassword, true);
                }
                catch (Exception ex)
                {
                    bShowErrorMsg = true;
                }

                if (bShowErrorMsg)
                {
                    // The only loader here that tells the user: it calls App.ShowLoading(false),
                    // then awaits an alert with the ErrMasterDataRefresh text, so the task
                    // finishes only after that alert completes.
                    App.ShowLoading(false);
                    bShowErrorMsg = true;

                    var oAlertConfig = new AlertConfig();
                    oAlertConfig.SetOkText(AlertConfig.DefaultOkText);
                    oAlertConfig.SetMessage(AppResources.ErrMasterDataRefresh);
                    await UserDialogs.Instance.AlertAsync(oAlertConfig);
                }
                return items;
            });
        }

        /// <summary>
        /// Loads the Lohnarten from the SELDENOR webservice
        /// </summary>
        public Task<List<Lohnart>> RefreshMasterDataLohnarten()
        {
            return Task.Run(async () =>
            {
                // Here and in the Vorgänge, Personal and Material loaders, any exception silently
                // returns the empty list; a successful call returns whatever PerformGetAsync
                // yields.
                List<Lohnart> items = new List<Lohnart>();
                try
                {
                    var uri = new Uri(SELDENORWebserviceURI("LEISTUNG_LOHNARTEN"));
                    items = await _httpClientService.PerformGetAsync<List<Lohnart>>(uri, seldenorUsername, seldenorPassword, true);
                }
                catch (Exception ex)
                {
                }

                return items;
            });
        }

        /// <summary>
        /// Loads the Vorgänge from the SELDENOR webservice
        /// </summary>
        public Task<List<Vorgang>> RefreshMasterDataVorgaenge()
        {
            return Task.Run(async () =>
            {
                List<Vorgang> items = new List<Vorgang>();
                try
                {
                    var uri = new Uri(SELDENORWebserviceURI("LEISTUNG_VORGAENGE"));
                    items = await _httpClientService.PerformGetAsync<List<Vorgang>>(uri, seldenorUsername, seldenorPassword, true);
                }
                catch (Exception ex)
                {
                }

                return items;
            });
        }

        /// <summary>
        /// Loads the Personal from the SELDENOR webservice
        /// </summary>
        public Task<List<Personal>> RefreshMasterDataPersonal()
        {
            return Task.Run(async () =>
            {
                List<Personal> items = new List<Personal>();
                try
                {
                    var uri = new Uri(SELDENORWebserviceURI("LEISTUNG_PERSONAL"));
                    items = await _httpClientService.PerformGetAsync<List<Personal>>(uri, seldenorUsername, seldenorPassword, true);
                }
                catch (Exception ex)
                {
                }

                return items;
            });
        }

        /// <summary>
        /// Loads the Material from the SELDENOR webservice
        /// </summary>
        public Task<List<Material>> RefreshMasterDataMaterial()
        {
            return Task.Run(async () =>
            {
                List<Material> items = new List<Material>();
                try
                {
                    var uri = new Uri(SELDENORWebserviceURI("LEISTUNG_MATERIAL"));
                    items = await _httpClientService.PerformGetAsync<List<Material>>(uri, seldenorUsername, seldenorPassword, true);
                }
                catch (Exception ex)
                {
                }
                return items;
            });
        }

        /// <summary>
        /// Send new Rapports to SELDENOR webservice
        /// </summary>
        public Task<SeldenorResponse_ImportLeistungRapports> CommitRapports(List<Rapport> rapports)
        {
            return Task.Run(async () =>
            {
                SeldenorResponse_ImportLeistungRapports seldenorResponse = new SeldenorResponse_ImportLeistungRapports();
                try
                {
                    var uri = new Uri(SELDENORWebserviceURI("LEISTUNG_COMMIT_RAPPORTS"));
                    // The whole list is serialized with JsonConvert into one UTF-8 JSON body, and
                    // the reply is deserialized into the import response type.
                    string sContent = JsonConvert.SerializeObject(rapports);
                    StringContent httpContent = new StringContent(sContent, System.Text.Encoding.UTF8, "application/json");

                    seldenorResponse = await _httpClientService.PerformPostAsync<SeldenorResponse_ImportLeistungRapports>(uri, httpContent, seldenorUsername, seldenorPassword, true);
                }
                catch (HttpRequestException httpEx)
                {
                    // Transport failures get the localized server-error text instead of the
                    // exception message; both catch paths set status code 99 on the default
                    // response, which is returned instead of throwing.
                    seldenorResponse.StatusMessage = AppResources.ErrInternerServerFehler;
                    seldenorResponse.StatusCode = 99;
                }
                catch (Exception exception)
                {
                    seldenorResponse.StatusMessage = exception.Message;
                    seldenorResponse.StatusCode = 99;
                }

                return seldenorResponse;
            });
        }

        /// <summary>
        /// Set user to use for the communication with SELDENOR webservice
        /// </summary>
        public void SetCurrentUser(User user)
        {
            // Passing null clears all connection data. The SELDENORWebserviceURI helper then yields
            // an empty string, and new Uri("") throws inside each call's try block.
            seldenorWebserviceUri = user?.SeldenorWebserviceURI;
            seldenorUsername = user?.AppLogin;
            seldenorPassword = user?.AppPassword;
            seldenorDomain = user?.Domain;
        }

        /// <summary>
        /// Generates the URL string to communicate with the SELDENOR webservice
        /// </summary>
        private string SELDENORWebserviceURI(string function, params string[] param)
        {
            string seldenorWebserviceURL = "";
            if (!string.IsNullOrEmpty(seldenorWebserviceUri))
            {
                // Example: a stored base of Srv/Api/ is lowercased to srv/api/, loses its single
                // trailing slash and becomes srv/api/webapi/; with domain A B and function
                // LEISTUNG_PERSONAL the result is
                // srv/api/webapi/A%20B/?sFunction=LEISTUNG_PERSONAL.
                seldenorWebserviceURL = seldenorWebserviceUri.ToLower();
                seldenorWebserviceURL = string.Format("{0}/webapi/", seldenorWebserviceURL.EndsWith("/") ? seldenorWebserviceURL.Substring(0, seldenorWebserviceURL.Length - 1) : seldenorWebserviceURL);
                if (!string.IsNullOrEmpty(seldenorDomain))
                {
                    // The domain is escaped as a path segment but not lowercased, since the
                    // lowercasing above applies only to the stored base.
                    string sEscapedDomain = Uri.EscapeDataString(seldenorDomain);
                    seldenorWebserviceURL += sEscapedDomain + "/";
                }
                if (!string.IsNullOrEmpty(function))
                {
                    seldenorWebserviceURL += "?sFunction=" + function;
                }
                if (param != null && param.Count() > 0)
                {
                    // Each extra parameter is appended raw after an ampersand, so callers must
                    // pass already encoded name=value pairs; none of the calls in this class pass
                    // any.
                    foreach (var s in param)
                    {
                        seldenorWebserviceURL += "&" + s;
                    }
                }
            }

            return seldenorWebserviceURL;
        }
    }
}
