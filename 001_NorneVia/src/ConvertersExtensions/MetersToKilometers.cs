/*
 * A one-way binding converter that turns a metre count into kilometres as a double.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorneVia.ConvertersExtensions
{
    /// <summary>
    /// Metres to kilometres, e.g. 12400 to 12.4; no value gives 0.
    /// </summary>
    public class MetersToKilometers : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? 0d : System.Convert.ToDouble(value) / 1000;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
