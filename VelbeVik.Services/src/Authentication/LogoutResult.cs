/*
 * Carries the outcome of a logout as a single success flag.
 */
namespace VelbeVik.Services.Authentication
{
    public class LogoutResult
    {
        public bool Success { get; set; }
    }
}
