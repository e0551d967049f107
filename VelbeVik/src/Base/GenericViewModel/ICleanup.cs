/*
 * Internal interface, visible only within this assembly, declaring the same Cleanup method as
 * ICleanable.
 */
namespace VelbeVik.Base.GenericViewModel
{
    interface ICleanup
    {
        void Cleanup();
    }
}
