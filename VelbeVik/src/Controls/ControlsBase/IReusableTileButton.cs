/*
 * Contract for tile buttons that can be recycled for reuse through RecycleControl.
 */
namespace VelbeVik.Controls.ControlsBase
{
    public interface IReusableTileButton
    {
        void RecycleControl();
    }
}
