namespace LeistungApp.Models
{
    /// <summary>
    /// Model class to get license data from seldenor cloud.
    /// </summary>
    public class SeldenorUserLicense
    {
        /// <summary>
        /// All available license data.
        /// </summary>
        public UserLicenseData data { get; set; }

        /// <summary>
        /// Message.
        /// </summary>
        public string result { get; set; }

        /// <summary>
        /// true = Data were returned successfully.
        /// </summary>
        public bool isSuccess { get; set; }
    }
}
