/*
 * Holds the version and build reported by the REST API and decides from them whether the time
 * recording feature may be used.
 */
using Newtonsoft.Json;
using System;

namespace LeistungApp.Models
{
    public class MySeldenorRestApiVersionResponse
    {
        [JsonProperty("Version")]
        public string VersionString { get; set; }

        [JsonProperty("Build")]
        public string Build { get; set; }

        [JsonIgnore]
        public bool IsDevelopVersion => VersionString == "Develop-Version";

        [JsonIgnore]
        public Version Version
        {
            get
            {
                // A null or unparseable string yields null instead of throwing.
                if (!Version.TryParse(VersionString, out var version))
                {
                    return null;
                }
                return version;
            }
        }
    }

    public static class MySeldenorRestApiVersionResponseExtensions
    {
        public static bool IsTimeRecordingFeatureAvailable(this MySeldenorRestApiVersionResponse self)
        {
            if (self.IsDevelopVersion)
            {
                return true;
            }

            // Parsed once; a missing or unparseable version string gives false.
            var version = self.Version;
            if (version == null)
            {
                return false;
            }

            // Needs 21.0.1 or later: 21.0.0 gives false, while 21.0.1 and 21.1 give true, and
            // "21.0" gives false because its Build is -1.
            return version.Major > 21 || (version.Major == 21 && !(version.Minor == 0 && version.Build < 1));
        }
    }
}
