/*
 * Xamarin.Forms binding converters. DoubleConverter shows doubles with two decimals and a dot
 * separator, blanks zero, and parses edited text back. RegVorgToBackgroundColorConverter maps a
 * bool to a fixed tint or to transparent.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace QuareVio.Lib
{
    public class DoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double dbl)
            {
                // string.Format uses the current culture here; the culture argument is read only
                // for the separator swap below.
                string localizedDouble = string.Format("{0:n2}", value);

                // The comma separator is swapped; a culture like de-DE also groups with ".", so the
                // group separator is dropped first and 1234.5 becomes "1234.50".
                if (culture.NumberFormat.NumberDecimalSeparator == ",")
                {
                    localizedDouble = localizedDouble.Replace(culture.NumberFormat.NumberGroupSeparator, "").Replace(",", ".");
                }
                // Zero is returned as null, so the bound field shows nothing; 0.001 also rounds to
                // "0.00" and is blanked.
                if (string.Equals(localizedDouble, "0.00"))
                {
                    return null;
                }
                return localizedDouble;
            }
            // Values that are not doubles pass through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (culture.NumberFormat.NumberDecimalSeparator == ",")
            {
                // In a comma culture, dots become commas before parsing, so "3.5" becomes "3,5".
                value = value.ToString().Replace(".", ",");
            }
            if (double.TryParse(value as string, out double result))
            {
                return result;
            }
            // Empty or unparseable text, and non-string input in a dot culture, yields 0.
            return 0;
        }
    }

    public class RegVorgToBackgroundColorConverter : IValueConverter
    {
        private static Color REG_VORGColor = Color.FromRgb(255, 220, 180);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast needs a bool; a null value or any other type throws.
            if ((bool)value)
            {
                return REG_VORGColor;
            }
            return Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
