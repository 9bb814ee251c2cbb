using Xamarin.Essentials.Interfaces;

namespace Seldenor.HttpClient.Extensions.Core
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Names the app and the device on every request of this client, for example
        /// "LeistungApp/1.0.0.0 (Unix 6.8.0; phone1)".
        /// </summary>
        public static void SetUserAgent(this System.Net.Http.HttpClient self, IDeviceInfo deviceInfo, IAppInfo appInfo)
        {
            var userAgent = $"{appInfo.Name}/{appInfo.VersionString} ({deviceInfo.Platform} {deviceInfo.VersionString}; {deviceInfo.Model})";
            self.DefaultRequestHeaders.Remove("User-Agent");
            self.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
        }
    }
}
