using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorneVia.ConvertersExtensions
{
    /// <summary>
    /// A web page for a text: an absolute http(s) address is opened, anything else is shown as
    /// HTML.
    /// </summary>
    public class HtmlWebViewSourceValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string ?? string.Empty;
            if (Uri.TryCreate(text, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return new UrlWebViewSource { Url = text };
            }
            return new HtmlWebViewSource { Html = text };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
