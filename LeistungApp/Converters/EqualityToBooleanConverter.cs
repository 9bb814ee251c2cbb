/*
 * Generic converter that yields true when the bound value equals the converter parameter, using
 * T's default equality, and turns true back into that parameter.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Converters
{
    [Preserve(AllMembers = true)]
    public class EqualityToBooleanConverter<T> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both value and parameter must be of type T: a parameter of another type throws
            // InvalidCastException, and a null cast to a value-type T throws
            // NullReferenceException.
            return EqualityComparer<T>.Default.Equals((T)value, (T)parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var back = (bool)value;
            if (back)
            {
                return parameter;
            }
            // False gives no single value to restore, so it throws instead of returning one.
            throw new Exception("EqualityToBooleanConverter: false, can't convert back.");
        }
    }
}
