/*
 * Translates a language's "Language_Name_" key into its display name, then strips tab characters.
 */
namespace VelbeVik.Services.Language
{
    public static class LanguageItemExtension
    {
        public static string GetLocalizedDisplayName(this LanguageItem languageItem)
        {
            return languageItem.GetDisplayName().Localize().Replace("\t", string.Empty);
        }
    }

}
