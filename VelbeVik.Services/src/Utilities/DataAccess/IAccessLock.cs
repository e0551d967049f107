/*
 * A held access lock, given up by calling Release.
 */
namespace VelbeVik.Services.Utilities.DataAccess
{
    public interface IAccessLock
    {
        void Release();
    }
}
