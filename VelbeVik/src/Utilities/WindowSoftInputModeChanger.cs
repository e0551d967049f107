/*
 * Switches the Android soft-keyboard mode of the wrapped application object between resizing the
 * window and panning it.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace VelbeVik.Utilities
{
    public class WindowSoftInputModeChanger : IWindowSoftInputModeChanger
    {
        private readonly BindableObject _appBindableObject;

        public WindowSoftInputModeChanger(BindableObject bindableObject)
        {
            _appBindableObject = bindableObject;
        }

        public void ChangeToResize()
        {
            // Resize shrinks the window when the keyboard opens, so the layout is recalculated for
            // the remaining space.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.SetWindowSoftInputModeAdjust(_appBindableObject, WindowSoftInputModeAdjust.Resize);
        }

        public void ChangeToAdjust()
        {
            // Sets Pan, which shifts the window content instead of resizing it.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.SetWindowSoftInputModeAdjust(_appBindableObject, WindowSoftInputModeAdjust.Pan);
        }
    }
}
