/*
 * Lets code holding an IAuthToken test for the concrete AuthToken type and obtain it; AsNewToken
 * uses an as-cast, so other implementations yield null.
 */
using System.Diagnostics.CodeAnalysis;

using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Auth
{
    [ExcludeFromCodeCoverage]
    public static class AuthTokenExtension
    {
        public static bool IsNewToken(this IAuthToken authToken)
        {
            return authToken is AuthToken;
        }

        public static AuthToken AsNewToken(this IAuthToken authToken)
        {
            return authToken as AuthToken;
        }
    }
}
