/*
 * Two parameterless calls that switch the window's soft input mode to resize or to adjust.
 */
namespace VelbeVik.Utilities
{
    public interface IWindowSoftInputModeChanger
    {
        void ChangeToResize();
        void ChangeToAdjust();
    }
}
