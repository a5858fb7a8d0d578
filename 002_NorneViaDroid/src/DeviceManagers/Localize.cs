using NorneVia.Localization;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using Java.Util;

[assembly: Xamarin.Forms.Dependency(typeof(NorneVia.Droid.DeviceManagers.Localize))]

namespace NorneVia.Droid.DeviceManagers
{
    public class Localize : ILocalize
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// A cache keyed by Android locale; lookups and adds both take the lock.
        /// </summary>
        public static Dictionary<Locale, CultureInfo> AndroidDotnetLang = new Dictionary<Locale, CultureInfo>();

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            CultureInfo culture = null;
            string netLanguage = "en";
            var androidLocale = Locale.Default;
            lock (_lock)
            {
                if (AndroidDotnetLang.TryGetValue(androidLocale, out culture))
                {
                    return culture;
                }
            }
            // Android writes locales as en_US, while .NET expects en-US.
            netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));
            // this gets called a lot getting the current
            // culture info - thus, there's a dictionary
            // cache of culture info objects for each
            // local encountered

            try
            {
                culture = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                // Android locale not valid .NET culture (eg. "en-ES" : English in Spain)
                // fallback to first characters, in this case "en"
                try
                {
                    var fallback = ToDotnetFallbackLanguage(new PlatformCulture(netLanguage));
                    culture = new CultureInfo(fallback);

                }
                catch (CultureNotFoundException)
                {
                    // Android language not valid .NET culture, falling back to English
                    culture = new CultureInfo("en");
                }
            }

            // add culture to the dictionary if needed
            lock (_lock)
            {
                // Another thread may have added the same locale in the meantime, so the key is
                // checked again before adding.
                if (!AndroidDotnetLang.ContainsKey(androidLocale))
                {
                    AndroidDotnetLang.Add(androidLocale, culture);
                }
            }

            return culture;
        }

        private string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;

            switch (androidLanguage)
            {
                case "ms-BN":   // "Malaysian (Brunei)"        not supported .NET culture
                case "ms-MY":   // "Malaysian (Malaysia)"      not supported .NET culture
                case "ms-SG":   // "Malaysian (Singapore)"     not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // "Indonesian (Indonesia)"    has different code in  .NET 
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" has different code in  .NET 
                    netLanguage = "de-CH"; // closest supported
                    break;
            }
            return netLanguage;
        }

        private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH";  // equivalent to German (Switzerland) for this app
                    break;
            }
            return netLanguage;
        }
    }
}
