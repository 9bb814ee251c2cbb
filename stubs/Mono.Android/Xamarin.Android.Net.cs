// Stand-in for Xamarin.Android.Net.AndroidClientHandler (Mono.Android): the device's network. Host names
// listed in the device setting DEVICE_HOSTS (comma-separated "host=baseurl", like a hosts file) go to
// that base URL's scheme, host and port; path and query stay. Other hosts go out unchanged.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            foreach (var entry in (Environment.GetEnvironmentVariable("DEVICE_HOSTS") ?? string.Empty).Split(','))
            {
                var parts = entry.Split(new[] { '=' }, 2);
                if (parts.Length == 2 && string.Equals(parts[0].Trim(), request.RequestUri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    var target = new Uri(parts[1].Trim());
                    request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
                    break;
                }
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
