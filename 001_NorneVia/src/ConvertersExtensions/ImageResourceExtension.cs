using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ConvertersExtensions
{
    /// <summary>
    /// An image embedded in the app's assembly, named by its resource id.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Source == null ? null : ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);
        }
    }
}
