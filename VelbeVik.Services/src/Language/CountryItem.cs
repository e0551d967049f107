using VelbeVik.Services.Base;
using VelbeVik.Services.Utilities;
using SQLite;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// Model class for country item
    /// </summary>
    [Table("Countries")]
    public class CountryItem : IModel<string>, ISelectable<string>, ISelectable
    {
        /// <summary>
        /// Gets or sets the country code.
        /// </summary>
        [PrimaryKey]
        public string CountryCode { get; set; }

        /// <summary>
        /// Gets or sets the name of the country.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [Ignore]
        public string Id
        {
            // Id is another name for CountryCode, so the primary key and the selectable value
            // always match.
            get => CountryCode;
            set => CountryCode = value;
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <returns></returns>
        public string GetDisplayName()
        {
            // Builds a translation key, not a readable name. For example, "DE" gives
            // "Country_Name_DE"; callers translate it through GetLocalizedDisplayName.
            return $"Country_Name_{CountryCode}";
        }

        /// <summary>
        /// Selects the value.
        /// </summary>
        /// <returns></returns>
        public string SelectValue()
        {
            // The selected value is the raw country code, the same value as Id.
            return CountryCode;
        }
    }
}
