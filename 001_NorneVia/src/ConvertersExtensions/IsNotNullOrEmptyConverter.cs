/*
 * A one-way binding converter that reports whether a bound text is non-empty.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorneVia.ConvertersExtensions
{
    /// <summary>
    /// True when the bound text has any characters.
    /// </summary>
    public class IsNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value, e.g. the number 5, gives false, since the cast yields null.
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
