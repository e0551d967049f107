/*
 * Login response; LoginAsync moves the server's Username into FullUsername and puts the typed name
 * in Username.
 */
namespace VelbeVik.Services.Authentication
{
    public class LoginResult
    {
        public string Username { get; set; }
        public string FullUsername { get; set; }
        public string ClientAuthenticationToken { get; set; }
        public int? UserId { get; set; }
    }
}
