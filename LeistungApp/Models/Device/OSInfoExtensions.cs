/*
 * Tests an OSInfo for a platform at or above a major version; the type must match first.
 */
using Xamarin.Forms.Internals;

namespace LeistungApp.Models.Device
{
    [Preserve(AllMembers = true)]
    public static class OSInfoExtensions
    {
        public static bool IsAndroidLollipopOrNewer(this OSInfo info)
        {
            return info.Type == OSType.Android && info.Version.Major >= 21;
        }

        /// <summary>
        /// Version 11.0 or 12.2 passes; 10.3 does not.
        /// </summary>
        public static bool Is_iOS11_OrNewer(this OSInfo info)
        {
            return info.Type == OSType.iOS && info.Version.Major >= 11;
        }
    }
}
