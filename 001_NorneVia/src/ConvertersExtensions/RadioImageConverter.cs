using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorneVia.ConvertersExtensions
{
    /// <summary>
    /// Shows a selected or unselected radio image for a bool. The parameter names the two images
    /// as "selected#unselected" (without ".png").
    /// </summary>
    public class RadioImageConverter : IValueConverter
    {
        const string DefaultImages = "radio_checked#radio_unchecked";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var images = (parameter as string ?? DefaultImages).Split('#');
            return ImageSource.FromFile((value is bool selected && selected ? images[0] : images[1]) + ".png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
