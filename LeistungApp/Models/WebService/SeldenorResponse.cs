namespace LeistungApp.Models.WebService
{
    /// <summary>
    /// Base for web service responses. Derived responses add their payload next to the status
    /// fields.
    /// </summary>
    public class SeldenorResponse
    {
        /// <summary>
        /// Status code.
        /// </summary>
        public int StatusCode { get; set; }

        /// <summary>
        /// Status message.
        /// </summary>
        public string StatusMessage { get; set; }
    }
}
