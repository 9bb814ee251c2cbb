/*
 * Wraps one HttpClient that sends GET and POST requests and turns JSON response bodies into
 * objects through IJsonConverterService. The client is built once from the adapter's handler and
 * timeout, given a user agent from device and app info, and shared by every request. Each public
 * method builds a new HttpRequestMessage, adds Basic credentials or custom headers when given,
 * sends it, and then deserializes the body, returns its stream, or returns the whole response. A
 * bad status stops processing only when the caller asks for EnsureSuccessStatusCode.
 */
using LeistungApp.Adapters;
using LeistungApp.Controllers.API.JSON;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http.Headers;

using Xamarin.Essentials.Interfaces;

using Seldenor.HttpClient.Extensions.Core;

namespace LeistungApp.Controllers.API
{
    public class HttpClientService : IHttpClientService
    {
        readonly HttpClient _httpClient;
        readonly IJsonConverterService _jsonConverterService;

        public HttpClientService(IJsonConverterService jsonConverterService,
                                 INativeHttpAdapter httpAdapter,
                                 IDeviceInfo deviceInfo,
                                 IAppInfo appInfo)
        {
            var handler = httpAdapter.HttpMessageHandler;

            _httpClient = new HttpClient(handler);
            _httpClient.SetUserAgent(deviceInfo, appInfo);

            _jsonConverterService = jsonConverterService;

            // The timeout covers every request, since all of them go through this one client.
            _httpClient.Timeout = httpAdapter.ServerTimeout;
        }

        /// <summary>
        /// Builds a Basic header from "username:password" in UTF-8, Base64-encoded: "user" and "pw"
        /// become "user:pw" and then "dXNlcjpwdw==".
        /// </summary>
        AuthenticationHeaderValue GetAuthHeader(string username, string password)
        {
            var authkey = string.Format("{0}:{1}", username, password);
            var authBytes = Encoding.UTF8.GetBytes(authkey);
            var encodedText = Convert.ToBase64String(authBytes);
            return new AuthenticationHeaderValue("Basic", encodedText);
        }

        /// <summary>
        /// ResponseHeadersRead lets SendAsync return once headers arrive, so the body is read from
        /// the connection as it is consumed; ResponseContentRead buffers the whole body first.
        /// </summary>
        HttpCompletionOption GetCompletionOption(bool avoidResponseBuffering)
        {
            return avoidResponseBuffering ? HttpCompletionOption.ResponseHeadersRead : HttpCompletionOption.ResponseContentRead;
        }

        public async Task<T> PerformPostAsync<T>(Uri requestUri, HttpContent content,
                                                 string username = null, string password = null,
                                                 bool throwOnUnsuccessfulStatusCode = false,
                                                 bool avoidResponseBuffering = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);

            // Credentials are added only when both are non-null; giving just one sends the request
            // without authorization.
            if (username != null && password != null)
                request.Headers.Authorization = GetAuthHeader(username, password);

            request.Content = content;

            var response = await _httpClient.SendAsync(request, GetCompletionOption(avoidResponseBuffering));
            // Without the flag a 4xx or 5xx response is not rejected and its body still goes to
            // the deserializer.
            if (throwOnUnsuccessfulStatusCode)
                response.EnsureSuccessStatusCode();

            // Deserialize wraps the stream in a StreamReader that closes it; the using block also
            // releases it if deserialization throws.
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                return _jsonConverterService.Deserialize<T>(stream);
            }
        }

        /// <summary>
        /// Variant taking arbitrary headers and an error callback instead of credentials; it uses
        /// SendAsync's default completion option, which buffers the body.
        /// </summary>
        public async Task<T> PerformPostAsync<T>(Uri requestUri, HttpContent content,
                                                 IDictionary<string, string> headers,
                                                 HttpClientContentHandlerErrorDelegate errorHandler)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);

            // Headers.Add checks names and rejects content headers such as Content-Type, which
            // belong on the HttpContent.
            if (headers != null)
                foreach (var header in headers)
                    request.Headers.Add(header.Key, header.Value);

            request.Content = content;

            var response = await _httpClient.SendAsync(request);
            // The callback only observes the failed response; unless it throws, the body is then
            // deserialized as for a success.
            if (!response.IsSuccessStatusCode)
                errorHandler?.Invoke(response);

            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                return _jsonConverterService.Deserialize<T>(stream);
            }
        }

        public async Task<T> PerformGetAsync<T>(Uri requestUri,
                                                string username = null, string password = null,
                                                bool throwOnUnsuccessfulStatusCode = false,
                                                bool avoidResponseBuffering = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            if (username != null && password != null)
                request.Headers.Authorization = GetAuthHeader(username, password);

            var response = await _httpClient.SendAsync(request, GetCompletionOption(avoidResponseBuffering));
            if (throwOnUnsuccessfulStatusCode)
                response.EnsureSuccessStatusCode();

            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                return _jsonConverterService.Deserialize<T>(stream);
            }
        }

        /// <summary>
        /// Returns the raw body stream without deserializing it; the caller owns the stream and
        /// must dispose it.
        /// </summary>
        public async Task<Stream> GetContentStreamAsync(Uri requestUri,
                                                        string username = null, string password = null,
                                                        bool throwOnUnsuccessfulStatusCode = false,
                                                        bool avoidResponseBuffering = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            if (username != null && password != null)
                request.Headers.Authorization = GetAuthHeader(username, password);

            var response = await _httpClient.SendAsync(request, GetCompletionOption(avoidResponseBuffering));
            if (throwOnUnsuccessfulStatusCode)
                response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStreamAsync();
        }

        /// <summary>
        /// Returns the response itself so the caller can inspect status and headers; disposing it
        /// is up to the caller.
        /// </summary>
        public async Task<HttpResponseMessage> GetHttpResponseAsync(Uri requestUri,
                                                                    string username = null, string password = null,
                                                                    bool throwOnUnsuccessfulStatusCode = false,
                                                                    bool avoidResponseBuffering = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            if (username != null && password != null)
                request.Headers.Authorization = GetAuthHeader(username, password);

            var response = await _httpClient.SendAsync(request, GetCompletionOption(avoidResponseBuffering));
            if (throwOnUnsuccessfulStatusCode)
                response.EnsureSuccessStatusCode();

            return response;
        }
    }
}
