using System.Globalization;

namespace LeistungApp.Adapters
{
    /// <summary>
    /// The device's language, used for the app's texts.
    /// </summary>
    public class LocaleAdapter : ILocaleAdapter
    {
        public CultureInfo CurrentCultureInfo => CultureInfo.CurrentUICulture;
    }
}
