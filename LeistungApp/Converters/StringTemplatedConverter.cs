/*
 * Maps a bound value to one of two configured values of type T: NotEmptyString for a non-empty
 * string, EmptyString for null, empty or non-string input; ConvertBack returns null for any input.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Converters
{
    [Preserve(AllMembers = true)]
    public class StringTemplatedConverter<T>: IValueConverter
    {
        public T EmptyString { get; set; }
        public T NotEmptyString { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string key && !string.IsNullOrEmpty(key) ? NotEmptyString : EmptyString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
