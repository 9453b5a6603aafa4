/*
 * One-way converter that yields true when the value is null or its string form is exactly "0". For
 * example, int 0 gives "0" and so true, while "00" gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Solmedex.Helpers
{
    public class ScoreTypeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return true;
            }
            else
            {
                return value.ToString() == "0";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws on any write-back, so the converter works only in one-way bindings.
            throw new NotSupportedException();
        }
    }
}
