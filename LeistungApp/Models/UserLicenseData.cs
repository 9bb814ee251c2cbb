using System.Collections.Generic;

namespace LeistungApp.Models
{
    /// <summary>
    /// Data class to get license data of user from server.
    /// </summary>
    public class UserLicenseData
    {
        /// <summary>
        /// App IDs for this account, as returned by the server. Null when the server sends none.
        /// </summary>
        public List<AppID> appIDs { get; set; }

        public List<ExtLicenseData> extLicenseData { get; set; }

        /// <summary>
        /// true = ignore app licenses, which means that no licenses are stored for this account.
        /// </summary>
        public bool ignoreAppLicenses { get; set; }

        /// <summary>
        /// Counterpart to ignoreAppLicenses, applied to data licences.
        /// </summary>
        public bool ignoreDataLicenses { get; set; }
    }
}
