/*
 * The view surface a pop-out strategy works with: input transparency, margin, opacity, an
 * awaitable FadeTo with a default length of 250 and an optional easing, and Measure against width
 * and height constraints.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.Services.Utilities.Messaging
{
    public interface IPopOutMenuBase
    {
        bool InputTransparent { get; set; }
        Thickness Margin { get; set; }
        double Opacity { get; set; }

        Task<bool> FadeTo(double opacity, uint length = 250u, Easing easing = null);

        SizeRequest Measure(double widthConstraint, double heightConstraint, MeasureFlags flags = MeasureFlags.None);
    }
}
