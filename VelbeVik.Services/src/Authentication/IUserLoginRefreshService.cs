/*
 * Refreshes the user login and returns a bool result.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.Authentication
{
    public interface IUserLoginRefreshService
    {
        Task<bool> RefreshLogin();
    }
}
