/*
 * Contract for the app's HTTP calls. It offers typed POST and GET that return T, plus raw stream
 * and raw HttpResponseMessage access. Most calls take an optional username and password and two
 * flags: one for throwing on an unsuccessful status code and one for avoiding response buffering.
 * The second POST overload instead takes extra headers and a delegate for responses that did not
 * succeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace LeistungApp.Controllers.API
{
    /// <summary>
    /// Called with the response of a request that did not succeed, before its body is read.
    /// </summary>
    public delegate void HttpClientContentHandlerErrorDelegate(HttpResponseMessage response);

    public interface IHttpClientService
    {
        /// <summary>
        /// Credentials default to null and both flags to false, so a bare call sends no credentials
        /// and sets neither flag.
        /// </summary>
        Task<T> PerformPostAsync<T>(Uri requestUri, HttpContent content,
                                    string username = null, string password = null,
                                    bool throwOnUnsuccessfulStatusCode = false,
                                    bool avoidResponseBuffering = false);

        /// <summary>
        /// Posts without credentials, with the given extra headers (may be null).
        /// </summary>
        Task<T> PerformPostAsync<T>(Uri requestUri, HttpContent content,
                                    IDictionary<string, string> headers,
                                    HttpClientContentHandlerErrorDelegate errorHandler);

        /// <summary>
        /// Takes the same optional credentials and flags as the first POST overload, with the same
        /// defaults.
        /// </summary>
        Task<T> PerformGetAsync<T>(Uri requestUri,
                                   string username = null, string password = null,
                                   bool throwOnUnsuccessfulStatusCode = false,
                                   bool avoidResponseBuffering = false);

        Task<Stream> GetContentStreamAsync(Uri requestUri,
                                           string username = null, string password = null,
                                           bool throwOnUnsuccessfulStatusCode = false,
                                           bool avoidResponseBuffering = false);

        /// <summary>
        /// Hands back the response message itself, so reading and checking the body is left to the
        /// caller.
        /// </summary>
        Task<HttpResponseMessage> GetHttpResponseAsync(Uri requestUri,
                                                       string username = null, string password = null,
                                                       bool throwOnUnsuccessfulStatusCode = false,
                                                       bool avoidResponseBuffering = false);
    }
}
