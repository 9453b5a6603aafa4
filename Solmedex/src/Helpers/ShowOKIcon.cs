/*
 * Maps a boolean to one of two single characters in the Unicode private use range, which display
 * only with a font that defines them. Null gives an empty string, so no glyph shows.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Solmedex.Helpers
{
    public class ShowOKIcon : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Any non-null value that is not a bool throws InvalidCastException on this cast.
            if ((bool)value == true)
            {
                return "\uf00c";
            }
            else
            {
                return "\uf251";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Ignores its input and always returns the glyph used for true.
            return "\uf00c";
        }
    }
}
