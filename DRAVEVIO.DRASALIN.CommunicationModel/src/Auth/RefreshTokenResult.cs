/*
 * Holds a success flag and a client authentication token string.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Auth
{
    public class RefreshTokenResult
    {
        public bool Success { get; set; }

        public string ClientAuthenticationToken { get; set; }
    }
}
