/*
 * Public contract exposing a single parameterless Cleanup method.
 */
namespace VelbeVik.Base.GenericViewModel
{
    public interface ICleanable
    {
        void Cleanup();
    }
}
