/*
 * A country code paired with a name; CountryLanguagesMapping references this type.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.CountryAndLanguage
{
    [ExcludeFromCodeCoverage]
    public class CountryItem
    {
        public string CountryCode { get; set; }

        public string Name { get; set; }
    }
}
