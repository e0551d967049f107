/*
 * Carries a user name and password as two plain settable strings.
 */
namespace VelbeVik.Services.Authentication
{
    public class LoginRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
