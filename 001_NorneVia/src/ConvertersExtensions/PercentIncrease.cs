/*
 * A one-way binding converter that appends a percent sign to a value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorneVia.ConvertersExtensions
{
    /// <summary>
    /// A number shown as a percentage, e.g. 12 as "12 %".
    /// </summary>
    public class PercentIncrease : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Formats with the binding's culture, so 12.5 gives "12,5 %" where the decimal
            // separator is a comma; null stays null.
            return value == null ? null : string.Format(culture, "{0} %", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
