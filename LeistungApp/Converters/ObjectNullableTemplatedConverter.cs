/*
 * Binding converter that maps any source value to one of two configured values of type T: Null
 * when the source is null, NotNull otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Converters
{
    /// <summary>
    /// Keeps every member from being removed by the linker, including Null and NotNull, which are
    /// set only from markup or bindings.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ObjectNullableTemplatedConverter<T> : IValueConverter
    {
        public T Null { get; set; }
        public T NotNull { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: with Null = false and NotNull = true, any non-null value gives true, even
            // an empty string or 0.
            return value == null ? Null : NotNull;
        }

        /// <summary>
        /// One-way only: writing back always gives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
