/*
 * Plain record of six settable values with no validation or logic; the expiry date is kept as
 * unparsed text.
 */
namespace LeistungApp.Models
{
    public class AppID
    {
        #region Properties

        public string appID { get; set; }
        public string expiredDate { get; set; }
        public int dimension { get; set; }
        public int licenseType { get; set; }
        public bool rdOnly { get; set; }
        public string extLicRef { get; set; }

        #endregion

    }
}
