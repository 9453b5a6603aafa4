/*
 * Maps a boolean to a hex color string: null and true give white, false gives a second color.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Solmedex.Helpers
{
    public class NOKColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "#FFFFFF";
            }

            // Any non-null value that is not a bool throws InvalidCastException on this cast.
            if ((bool)value == true)
            {
                return "#FFFFFF";
            }
            else
            {
                return "#ffe0b2";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Ignores its input and always returns white.
            return "#FFFFFF";
        }
    }
}
