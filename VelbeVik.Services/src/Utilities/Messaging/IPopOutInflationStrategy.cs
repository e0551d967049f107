/*
 * Strategy for showing a pop-out menu: Execute is awaitable, GetPopOutBounds returns a Rectangle
 * from the same menu, parent rectangle and hint point, and Prepare takes only the menu.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.Services.Utilities.Messaging
{
    public interface IPopOutInflationStrategy
    {
        Task Execute(IPopOutMenuBase menu, Rectangle parentViewRect, Point hintPoint);

        Rectangle GetPopOutBounds(IPopOutMenuBase menu, Rectangle parentViewRect, Point hintPoint);

        void Prepare(IPopOutMenuBase popOutMenu);
    }
}
