/*
 * Result type with only an empty parameterless constructor and no members.
 */
namespace VelbeVik.Services.Authentication
{
    public class AuthenticationResult
    {
        public AuthenticationResult()
        {
        }
    }
}
