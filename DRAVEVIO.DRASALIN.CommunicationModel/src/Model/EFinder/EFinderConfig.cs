/*
 * Per-country connection settings for a search service: a login, a password, a URL and an enabled
 * switch.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.EFinder
{
    [ExcludeFromCodeCoverage]
    public class EFinderConfig
    {
        public string CountryCode { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public string URL { get; set; }

        public bool IsEnabled { get; set; }
    }
}
