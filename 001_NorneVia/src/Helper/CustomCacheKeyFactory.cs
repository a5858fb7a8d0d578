/*
 * Gives FFImageLoading one cache key fixed at construction, so any non-null image source using
 * this factory maps to the same cache entry; a blank key throws.
 */
using FFImageLoading.Forms;
using System;

namespace NorneVia.Helper
{
    class CustomCacheKeyFactory : ICacheKeyFactory
    {

        string _predefinedKey;
        public CustomCacheKeyFactory(string predefinedKey)
        {
            _predefinedKey = predefinedKey;
        }
        public string GetKey(Xamarin.Forms.ImageSource imageSource, object bindingContext)
        {
            if (imageSource == null) { return null; }
            if (!String.IsNullOrWhiteSpace(_predefinedKey)) { return _predefinedKey; }
            throw new NotImplementedException("_predefinedKey not set");
        }
    }
}
