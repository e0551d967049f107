/*
 * Awaitable claim of access that returns the IAccessLock to release afterwards.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.Utilities.DataAccess
{
    public interface IAccessProvider
    {
        Task<IAccessLock> ClaimAccess();
    }
}
