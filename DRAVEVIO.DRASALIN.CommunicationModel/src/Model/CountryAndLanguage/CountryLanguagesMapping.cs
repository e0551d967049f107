/*
 * Links one CountryItem to the sequence of Language entries mapped to that country.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.CountryAndLanguage
{
    [ExcludeFromCodeCoverage]
    public class CountryLanguagesMapping
    {
        public CountryItem CountryItem { get; set; }

        public IEnumerable<Language> Languages { get; set; }
    }
}
