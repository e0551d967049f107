/*
 * Logout-only entry point.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.Authentication
{
    public interface ILoginFacade
    {
        Task<LogoutResult> LogoutAsync();
    }
}
