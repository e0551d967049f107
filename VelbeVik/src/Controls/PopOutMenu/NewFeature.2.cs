/*
 * One entry of the WhatsNewPopoutContext list: icon, title and description text.
 */
using VelbeVik.Controls.ControlsBase;

namespace VelbeVik.Controls.PopoutMenu
{
    public class NewFeature
    {
        public ImageProxy Icon { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
    }
}
