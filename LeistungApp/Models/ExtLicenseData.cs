namespace LeistungApp.Models
{
    /// <summary>
    /// Data class to get external license data from server.
    /// </summary>
    public class ExtLicenseData
    {
        /// <summary>
        /// Guid of licence
        /// </summary>
        public string guid { get; set; }

        /// <summary>
        /// SeldenorUserID
        /// </summary>
        public string sbvUserID { get; set; }

        /// <summary>
        /// SeldenorCompanyID
        /// </summary>
        public string sbvCompanyID { get; set; }

        /// <summary>
        /// Customer no. of external Seldenor installation
        /// </summary>
        public string crbKdNr { get; set; }

        /// <summary>
        /// AppID for web service authorization
        /// </summary>
        public string crbID { get; set; }

        /// <summary>
        /// Login for web service authorization
        /// </summary>
        public string crbLui { get; set; }

        /// <summary>
        /// Signature that will be checked by the cloud.
        /// </summary>
        public string crbSignature { get; set; }
    }

}
