using VelbeVik.Services.Base;
using SQLite;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// Model class for Language item
    /// </summary>
    [Table("Language")]
    public class LanguageItem : IModel<string>, ISelectable<string>, ISelectable
    {
        /// <summary>
        /// Gets or sets the language code.
        /// </summary>
        [PrimaryKey]
        public string LangCode { get; set; }

        /// <summary>
        /// Gets or sets the name of the language.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        [Ignore]
        public string Id { get => LangCode; set => LangCode = value; }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <returns></returns>
        public string GetDisplayName()
        {
            // This is a translation key. For example, "de" gives "Language_Name_de"; use
            // GetLocalizedDisplayName for readable text.
            return $"Language_Name_{LangCode}";
        }

        /// <summary>
        /// Selects the value.
        /// </summary>
        /// <returns></returns>
        public string SelectValue()
        {
            // The selected value and Id are both the language code, which is the primary key.
            return LangCode;
        }
    }
}
