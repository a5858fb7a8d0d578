/*
 * Checks three value converters by calling Convert on each one directly with the invariant
 * culture. Each test pins the exact value, or the type of web view source, that a binding would
 * get back.
 */
using System;
using System.Globalization;
using NorneVia.ConvertersExtensions;
using Xamarin.Forms;
using Xunit;

namespace NorneVia.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// The parameter is null and the target type is object, so only the value and the invariant
        /// culture can shape the result.
        /// </summary>
        static object Convert(IValueConverter converter, object value) => converter.Convert(value, typeof(object), null, CultureInfo.InvariantCulture);

        [Fact]
        public void Metres_become_kilometres_and_no_length_is_zero()
        {
            Assert.Equal(12.4, Convert(new MetersToKilometers(), (int?)12400));
            Assert.Equal(0d, Convert(new MetersToKilometers(), null));
        }

        [Fact]
        public void Each_hash_becomes_a_line_break()
        {
            Assert.Equal("Coast" + Environment.NewLine + "Sea" + Environment.NewLine, Convert(new HashToNewLine(), "Coast#Sea#"));
        }

        [Fact]
        public void An_http_address_opens_as_a_url_and_other_text_shows_as_html()
        {
            Assert.Equal("https://norne.example/about", Assert.IsType<UrlWebViewSource>(Convert(new HtmlWebViewSourceValueConverter(), "https://norne.example/about")).Url);
            Assert.Equal("<p>About</p>", Assert.IsType<HtmlWebViewSource>(Convert(new HtmlWebViewSourceValueConverter(), "<p>About</p>")).Html);
            // An address with another scheme, here ftp, still comes back as an HTML source, so a
            // URL source comes only from an http(s) address and not from any text that looks like
            // an address.
            Assert.IsType<HtmlWebViewSource>(Convert(new HtmlWebViewSourceValueConverter(), "ftp://norne.example/file"));
        }
    }
}
