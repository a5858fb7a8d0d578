namespace NorneVia.Localization
{
    /// <summary>
    /// A platform's culture name such as "en-ES" or "gsw-CH", split into its parts.
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            var parts = platformCultureString.Replace("_", "-").Split('-');
            LanguageCode = parts[0];
        }

        /// <summary>
        /// The first part of the name, e.g. "en" or "gsw".
        /// </summary>
        public string LanguageCode { get; }
    }
}
