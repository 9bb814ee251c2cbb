/*
 * Immutable description of an operating system: its type, version name and Version.
 */
using Xamarin.Forms.Internals;
using System;

namespace LeistungApp.Models.Device
{
    [Preserve(AllMembers = true)]
    public sealed class OSInfo
    {
        public OSType Type { get; }

        public String VersionName { get; }

        public Version Version { get; }

        /// <summary>
        /// Only versionName is null-checked; osType and version are stored as given.
        /// </summary>
        public OSInfo(OSType osType, String versionName, Version version)
        {
            Type = osType;
            VersionName = versionName ?? throw new ArgumentNullException(nameof(versionName));
            Version = version;
        }
    }
}
