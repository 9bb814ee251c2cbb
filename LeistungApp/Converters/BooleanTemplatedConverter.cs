/*
 * Picks one of two values of any type set on the converter, True or False, from a bound boolean;
 * converting back always gives null, whatever the value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Converters
{
    /// <summary>
    /// Keeps every member through linker trimming, since the properties are reached only by binding
    /// or markup.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class BooleanTemplatedConverter<T> : IValueConverter
    {
        public T True { get; set; }
        public T False { get; set; }

        /// <summary>
        /// Anything but a boxed true gives False.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
