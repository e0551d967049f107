/*
 * Models an authentication token as insert and expiry dates, a user id and integer-keyed claims,
 * decoded from base64 text holding UTF-8 JSON, a colon and a trailing part returned as sign. The
 * two-output Deserialize does the decoding and throws on bad input, while the one-argument form
 * catches any exception and returns an empty token that expires one minute from now. GetClaim
 * falls back to a default when the dictionary or the key is missing, and SetClaim creates the
 * dictionary on first use.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Auth
{
    public class AuthToken : IAuthToken
    {
        public const int MinimumTokenLifespanTimeInMinutes = 1;
        public System.DateTime InsertDate { get; set; }
        public System.DateTime ExpireDate { get; set; }
        public int UserId { get; set; }
        public Dictionary<int, string> Claims { get; set; }

        /// <summary>
        /// Email is just a syntactic sugar to avoid typing the full claim name everywhere...
        /// </summary>
        [IgnoreDataMember]
        public string Email { get => Claims != null && Claims.TryGetValue((int)AuthClaim.Email, out var email) ? email : null; }

        public static AuthToken Deserialize(string base64String)
        {
            try
            {
                return Deserialize(base64String, out var _, out var _);
            }
            catch (Exception)
            {
                return new AuthToken { ExpireDate = DateTime.UtcNow.AddMinutes(MinimumTokenLifespanTimeInMinutes) };
            }
        }

        public static AuthToken Deserialize(string base64String, out string json, out string sign)
        {
            var byteArray = Convert.FromBase64String(base64String);
            var decodedString = System.Text.Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
            // The split is at the last colon, so colons inside the JSON stay in the json part. An
            // index of 0 means the JSON is empty, and that case is rejected the same way as a
            // missing colon.
            var indexOfSeparator = decodedString.LastIndexOf(':');
            if (indexOfSeparator <= 0)
                throw new Exception("Invalid AuthToken");
            json = decodedString.Substring(0, indexOfSeparator);
            sign = decodedString.Substring(indexOfSeparator + 1);
            return JsonConvert.DeserializeObject<AuthToken>(json);
        }

        public string GetClaim(AuthClaim claim, string defaultValue = null)
            => Claims != null && Claims.TryGetValue((int)claim, out var value) ? value : defaultValue;

        /// <summary>
        /// The lookup passes the default's text as its own fallback, then parses the result, so a
        /// stored value such as "yes" fails to parse and yields defaultValue.
        /// </summary>
        public bool GetClaim(AuthClaim claim, bool defaultValue) =>
                bool.TryParse(GetClaim(claim, defaultValue.ToString()), out var x) ? x : defaultValue;

        public void SetClaim(AuthClaim claim, string value)
        {
            if (Claims == null)
                Claims = new Dictionary<int, string>();
            Claims[(int)claim] = value;
        }
    }

    public static class AuthTokenExtension
    {
        public static bool IsNewToken(this IAuthToken authToken) => authToken is AuthToken;
        public static AuthToken AsNewToken(this IAuthToken authToken) => authToken as AuthToken;
    }

    public enum AuthClaim
    {
        Email = 1,
        IsDravevioEmployee = 2,
    }

    public interface IAuthToken
    {
        string Email { get; }

        DateTime InsertDate { get; }
    }
}
