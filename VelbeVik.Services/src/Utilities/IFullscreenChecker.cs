/*
 * Exposes a single synchronous Check that returns a bool.
 */
namespace VelbeVik.Services.Utilities
{
    public interface IFullscreenChecker
    {
        bool Check();
    }
}
