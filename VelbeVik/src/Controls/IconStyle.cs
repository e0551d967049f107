/*
 * Groups an icon with its background colours for the enabled and disabled states.
 */
using Xamarin.Forms;
using VelbeVik.Controls.ControlsBase;

namespace VelbeVik.Controls
{
    public class IconStyle
    {
        public ImageProxy Icon { get; set; }

        public Color BackgroundColor { get; set; }

        public Color BackgroundDisabledColor { get; set; }
    }
}
