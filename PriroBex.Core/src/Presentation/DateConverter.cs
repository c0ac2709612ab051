/*
 * Binding converter that shows DateTime values as yyyy-MM-dd and passes every other value through
 * unchanged; it works in one direction only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The invariant culture keeps the separators and digits the same on every device; null
            // or an already formatted string is returned as it is.
            return value is DateTime date ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
