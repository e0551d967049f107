/*
 * Base for pop-out menus: it starts with no child views and a transparent background, and it does
 * not draw itself. Through explicit IPopOutMenuBase members it exposes the view's own fade, input
 * transparency, margin, opacity and measure, so callers can drive it through the interface alone.
 */
using System.Threading.Tasks;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu.Views
{
    public abstract class PopOutMenuBase : TileButtonBase2, IPopOutMenuBase
    {
        protected PopOutMenuBase()
        {
            ClearAllViews();
            BackgroundColor = Color.Transparent;
        }

        protected override bool IsDrawable => false;

        /// <summary>
        /// Calls the Xamarin.Forms FadeTo animation extension on this view.
        /// </summary>
        Task<bool> IPopOutMenuBase.FadeTo(double opacity, uint length, Easing easing)
        {
            return this.FadeTo(opacity, length, easing);
        }

        bool IPopOutMenuBase.InputTransparent
        {
            get { return InputTransparent; }
            set { InputTransparent = value; }
        }

        Thickness IPopOutMenuBase.Margin
        {
            get { return Margin; }
            set { Margin = value; }
        }

        double IPopOutMenuBase.Opacity
        {
            get { return Opacity; }
            set { Opacity = value; }
        }
        
        SizeRequest IPopOutMenuBase.Measure(double widthConstraint, double heightConstraint, MeasureFlags flags)
        {
            return Measure(widthConstraint, heightConstraint, flags);
        }
    }
}
