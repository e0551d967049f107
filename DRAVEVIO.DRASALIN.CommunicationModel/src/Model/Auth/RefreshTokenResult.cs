/*
 * Outcome of a token refresh, holding a success flag plus a client authentication token string.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Auth
{
    [ExcludeFromCodeCoverage]
    public class RefreshTokenResult
    {
        public bool Success { get; set; }

        public string ClientAuthenticationToken { get; set; }
    }
}
