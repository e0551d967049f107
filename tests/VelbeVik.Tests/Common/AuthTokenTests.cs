/*
 * Checks that AuthToken.Deserialize reads a Base64 string of UTF-8 JSON followed by ":sig" into
 * its user id, claims and expiry. It also checks that input without that separator gives a token
 * with no claims and an expiry shortly after now.
 */
using System;
using System.Text;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Auth;
using Xunit;

namespace VelbeVik.Tests.Common
{
    public class AuthTokenTests
    {
        // The login job stores the server's token string; AuthenticationManager reads the user, the
        // internal-user claim and the expiry from it through AuthToken.Deserialize.
        [Fact]
        public void Deserialize_ReadsClaimsAndExpiry_AndFallsBackToShortLivedTokenOnGarbage()
        {
            // Claim key 1 is expected back as Email, and key 2's "True" as the internal-user
            // claim.
            var json = "{\"UserId\":42,\"ExpireDate\":\"2030-01-02T03:04:05Z\",\"Claims\":{\"1\":\"a@b.example\",\"2\":\"True\"}}";
            var token = AuthToken.Deserialize(Convert.ToBase64String(Encoding.UTF8.GetBytes(json + ":sig")));

            Assert.Equal(42, token.UserId);
            Assert.Equal("a@b.example", token.Email);
            Assert.True(token.GetClaim(AuthClaim.IsInternalUser, false));
            // ToUniversalTime keeps the comparison independent of the test machine's time zone.
            Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc), token.ExpireDate.ToUniversalTime());

            var invalid = AuthToken.Deserialize(Convert.ToBase64String(Encoding.UTF8.GetBytes("no separator")));
            Assert.Null(invalid.Claims);
            // The bounds are read after Deserialize ran, so a fallback expiry of its own now plus
            // the minimum lifespan lies between them.
            Assert.InRange(invalid.ExpireDate, DateTime.UtcNow, DateTime.UtcNow.AddMinutes(AuthToken.MinimumTokenLifespanTimeInMinutes));
        }
    }
}
