using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorneVia.ConvertersExtensions
{
    /// <summary>
    /// Turns each '#' of a text into a line break, e.g. "Coast#Sea and islands" into two lines.
    /// </summary>
    public class HashToNewLine : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string)?.Replace("#", Environment.NewLine);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
