/*
 * Authentication token whose claims live in an int-keyed dictionary indexed by AuthClaim values.
 * Deserialize base64-decodes the input, reads it as UTF-8, splits it at the last colon into a JSON
 * body and a trailing signature, and builds the token from the JSON with Json.NET, passing the
 * signature text back through an out parameter. The one-argument overload catches any failure and
 * returns an empty token expiring one minute from now. GetClaim reads from Claims with a fallback,
 * and SetClaim writes to it, creating the dictionary on first write.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;

using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;

using Newtonsoft.Json;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Auth
{
    [ExcludeFromCodeCoverage]
    public class AuthToken : IAuthToken
    {
        /// <summary>
        /// Lifespan in minutes given to the placeholder token built when parsing fails.
        /// </summary>
        public const int MinimumTokenLifespanTimeInMinutes = 1;

        public DateTime InsertDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public int UserId { get; set; }

        /// <summary>
        /// Claims of the token.
        /// </summary>
        public Dictionary<int, string> Claims { get; set; }

        /// <summary>
        /// E-Mail of the user who got this token.
        /// </summary>
        [IgnoreDataMember]
        public string Email
        {
            get
            {
                string mail;
                // A null Claims dictionary or a missing Email key yields null rather than
                // throwing.
                if (this.Claims != null && this.Claims.TryGetValue((int)AuthClaim.Email, out mail))
                {
                    return mail;
                }

                return null;
            }
        }

        /// <summary>
        /// Deserializes a authToken string from base64
        /// </summary>
        public static AuthToken Deserialize(string base64String)
        {
            // Exceptions from decoding, splitting or JSON parsing are caught here and not
            // rethrown.
            try
            {
                string json, sign;
                return Deserialize(base64String, out json, out sign);
            }
            catch (Exception) // If we can't parse it, return a new (invalid) token
            {
                // The placeholder has no claims and UserId 0, so Email returns null; only
                // ExpireDate is set, to one minute past the current UTC time.
                return new AuthToken()
                {
                    ExpireDate = DateTime.UtcNow.AddMinutes(MinimumTokenLifespanTimeInMinutes),
                };
            }
        }

        public static AuthToken Deserialize(string base64String, out string json, out string sign)
        {
            // Convert.FromBase64String throws FormatException on malformed input, and this
            // overload lets it propagate.
            var data = Convert.FromBase64String(base64String);
            var str = Encoding.UTF8.GetString(data, 0, data.Length);

            // LastIndexOf keeps colons inside the JSON in the body, so only the final colon splits
            // off the signature. Example: the decoded text {"UserId":5}:abc splits at index 12
            // into json {"UserId":5} and sign abc.
            var separatorIndex = str.LastIndexOf(':');
            // Index -1 (no colon) and index 0 (empty body) are rejected; a colon at the very end
            // passes and leaves sign empty.
            if (separatorIndex <= 0)
            {
                throw new Exception("Invalid AuthToken");
            }

            json = str.Substring(0, separatorIndex);
            sign = str.Substring(separatorIndex + 1);

            // Claims keys arrive as JSON property names and Json.NET converts them to int, so "1"
            // becomes the AuthClaim.Email key.
            return JsonConvert.DeserializeObject<AuthToken>(json);
        }

        /// <summary>
        /// Returns one of the Claims of this AuthToken or a defaultValue
        /// </summary>
        public string GetClaim(AuthClaim claim, string defaultValue = null)
        {
            string value;
            // The int cast matches the dictionary key type, so alias members such as
            // IsInternalUser read the same key 2.
            if (Claims != null && Claims.TryGetValue((int)claim, out value))
            {
                return value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Round-trips through the string overload with defaultValue.ToString(), "True" or "False",
        /// as the fallback. A stored "true" parses to true, while a stored "yes" fails TryParse and
        /// returns defaultValue.
        /// </summary>
        public bool GetClaim(AuthClaim claim, bool defaultValue)
        {
            bool value;
            if (bool.TryParse(GetClaim(claim, defaultValue.ToString()), out value))
            {
                return value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Sets one of the Claims of this AuthToken
        /// </summary>
        public void SetClaim(AuthClaim claim, string value)
        {
            // Lazy creation lets a token deserialized without claims still accept writes.
            if (Claims == null)
            {
                Claims = new Dictionary<int, string>();
            }

            // Indexer assignment overwrites an existing claim, whereas Add would throw on a
            // duplicate key.
            Claims[(int)claim] = value;
        }
    }
}
