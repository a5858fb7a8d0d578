/*
 * A XAML markup extension that turns a translation key into a one-way binding to the shared
 * Translator. The binding reads Translator's indexer, so a missing key shows the key itself.
 */
using NorneVia.Localization;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.Localization
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }

        BindingBase IMarkupExtension<BindingBase>.ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key yields no binding at all, leaving the target property unset.
            if (Text == null)
            {
                return null;
            }

            // Text "Save" becomes the path "[Save]" on Translator.Instance. When
            // Translator.Invalidate raises PropertyChanged for "Item", the binding reads the
            // indexer again and picks up the new culture.
            return new Binding("[" + Text + "]", BindingMode.OneWay, null, null, null, Translator.Instance);
        }

        /// <summary>
        /// The non-generic entry point forwards to the typed one, so both give the same binding.
        /// </summary>
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return null;
            }

            return ((IMarkupExtension<BindingBase>)this).ProvideValue(serviceProvider);
        }

        static IValueConverter converter = new TranslationWithKeyConverter();

    }

    class TranslationWithKeyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return $"test";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
