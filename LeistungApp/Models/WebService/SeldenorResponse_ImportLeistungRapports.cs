using System.Collections.Generic;

namespace LeistungApp.Models.WebService
{
    /// <summary>
    /// Response for ImportLeistungRapports
    /// </summary>
    public class SeldenorResponse_ImportLeistungRapports : SeldenorResponse
    {
        /// <summary>
        /// IDs of valid reports where no error according to the report number were contained.
        /// </summary>
        public List<int> ValidRapports { get; set; }
    }
}
