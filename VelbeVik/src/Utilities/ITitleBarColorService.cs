/*
 * Switches the title bar between a return-to-sales color and the default color.
 */
namespace VelbeVik.Utilities
{
    public interface ITitleBarColorService
    {
        void SwitchToReturnToSalesModeColor();

        void SwitchToDefaultColor();
    }
}
