/*
 * Contract that supplies the CultureInfo the app treats as current.
 */
using System.Globalization;

namespace LeistungApp.Adapters
{
    public interface ILocaleAdapter
    {
        CultureInfo CurrentCultureInfo { get; }
    }
}
