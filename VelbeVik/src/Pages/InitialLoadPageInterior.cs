/*
 * Puts the given container inside a pop-out layout painted with the app background color.
 */
using VelbeVik.Controls.ControlsBase;
using Xamarin.Forms;

namespace VelbeVik.Pages
{
    public class InitialLoadPageInterior : PopOutLayout
    {
        public InitialLoadPageInterior(RelativeLayout container)
        {
            BackgroundColor = Colors.BackgroundColor();
            Content = container;
        }
    }
}
