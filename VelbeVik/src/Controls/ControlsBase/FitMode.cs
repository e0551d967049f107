/*
 * Enum with two values choosing between fitting by width or height.
 */
namespace VelbeVik.Controls.ControlsBase
{
    public enum FitMode
    {
        Width,
        Height
    }
}
