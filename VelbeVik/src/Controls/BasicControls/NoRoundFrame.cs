/*
 * Subclasses Frame without adding members; the constructor only calls the base.
 */
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class NoRoundFrame : Frame
    {
        public NoRoundFrame() : base() {}
    }
}
