/*
 * Translates a country's "Country_Name_" key into its display name, then strips tab characters.
 */
namespace VelbeVik.Services.Language
{
    public static class CountryItemExtension
    {
        public static string GetLocalizedDisplayName(this CountryItem countryItem)
        {
            return countryItem.GetDisplayName().Localize().Replace("\t", string.Empty);
        }
    }
}
