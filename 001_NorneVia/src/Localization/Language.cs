namespace NorneVia.Localization
{
    /// <summary>
    /// The app's languages, valued as their ids in the translation (i18n) tables.
    /// </summary>
    public enum Language
    {
        HR = 1,
        ENG = 2
    }
}
