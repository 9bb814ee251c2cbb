/*
 * Combines several bound values into a single bool that is true only when every value is a boxed
 * true; ConvertBack can send only true back, to every source.
 */
using System;
using System.Linq;
using System.Globalization;
using Xamarin.Forms;

namespace LeistungApp.Converters
{
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null array or a target type that cannot take a bool yields false instead of
            // throwing; an empty array yields true because the loop finds nothing to reject.
            if (values == null || !targetType.IsAssignableFrom(typeof(bool)))
                return false;

            foreach (var value in values)
            {
                // Null, non-bool values and false all fail, so {true, "yes"} gives false.
                var boolValue = value is bool boolean && boolean;
                if (!boolValue)
                    return false;
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var boolValue = value is bool b && b;
            // Only a boxed true with all targets able to take a bool maps back, to true for each
            // target; every other case returns null.
            if (!(value is bool) || targetTypes.Any(t => !t.IsAssignableFrom(typeof(bool))))
                return null;

            return boolValue ? targetTypes.Select(t => (object)true).ToArray() : null;
        }
    }
}
