/*
 * Platform contract to read the current culture and to set the locale from a CultureInfo.
 */
using System.Globalization;

namespace NorneVia.Localization
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
