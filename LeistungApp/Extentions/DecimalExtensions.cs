/*
 * Formats decimals with a dot separator whatever the device culture, rounding to three or two
 * places.
 */
using System;
using System.Globalization;
using Xamarin.Forms.Internals;

namespace LeistungApp.Extentions
{
    [Preserve(AllMembers = true)]
    public static class DecimalExtensions
    {
        /// <summary>
        /// 1.23456m becomes "1.235", and 2m becomes "2.000".
        /// </summary>
        public static string ToHumanizedString(this Decimal decimalValue)
        {
            return decimalValue.ToString("0.000", CultureInfo.InvariantCulture);
        }

        public static string ToShorterHumanizedString(this Decimal decimalValue)
        {
            return decimalValue.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
