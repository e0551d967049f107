/*
 * Supplies display density, an iOS 11 flag, the system theme, and a visual element's screen
 * coordinates.
 */
using Xamarin.Forms;

namespace VelbeVik.Base
{
    public interface IGraphicsHelper
    {
        float Density { get; }
        bool IsIOS11 { get; }
        Point GetScreenCoordinates(VisualElement visualElement);
        OSAppTheme GetSystemTheme { get;}
    }
}
