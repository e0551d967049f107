/*
 * Login state of the current user: logging in and out, persisting a login result, and reading the
 * user id, the name and the auth token.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.Authentication
{
    public interface IAuthenticationManager
    {
        string Uid
        {
            get;
        }

        bool IsLoggedFromLastSession
        {
            get;
        }

        /// <summary>
        /// isDuringUpdate defaults to false, so ordinary logins can leave it out.
        /// </summary>
        Task<LoginResult> LoginAsync(string userName, string password, bool isDuringUpdate = false);

        Task<LogoutResult> LogoutAsync();
        Task SaveLoginData(LoginResult loginResult);

        bool IsUserLoggedIn { get; }
		
		/// <summary>
		/// Check if user's account type looks like an internal user
		/// </summary>
        bool IsInternalUserLoggedIn { get; }
		
        string LoggedInUserName { get; }

        string GetAuthTokenString();
        Task<string> GetValidUserAuthenticationToken();
    }
}
