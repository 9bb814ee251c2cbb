using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Converters
{
    /// <summary>
    /// True when the enum value is one of the names in the parameter, e.g. "Started,Paused".
    /// </summary>
    [Preserve(AllMembers = true)]
    public class EnumViewModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return false;

            var name = value.ToString();
            return parameter.ToString().Split(',').Any(next => next.Trim() == name);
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
