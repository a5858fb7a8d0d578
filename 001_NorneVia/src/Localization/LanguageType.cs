namespace NorneVia.Localization
{
    /// <summary>
    /// Language ids of the translation (i18n) tables.
    /// </summary>
    public static class LanguageType
    {
        public const int Croatian = 1;
        public const int English = 2;
    }
}
