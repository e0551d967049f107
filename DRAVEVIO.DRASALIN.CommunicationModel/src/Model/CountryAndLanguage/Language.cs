/*
 * A language code with its name; CountryLanguagesMapping lists these per country.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.CountryAndLanguage
{
    [ExcludeFromCodeCoverage]
    public class Language
    {
        public string LangCode { get; set; }

        public string Name { get; set; }
    }
}
