/*
 * Contract for a popout menu strategy: prepare the menu, run it asynchronously, and compute its
 * bounds from a parent rectangle and hint point.
 */
using VelbeVik.Controls.PopoutMenu.Views;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopoutMenu.InflationStrategies
{
    public interface IPopoutInflationStrategy
    {
        void Prepare(PopoutMenuBase popoutMenu);

        Task Execute(PopoutMenuBase menu, Rectangle parentViewRect, Point hintPoint);

        Rectangle GetPopoutBounds(PopoutMenuBase menu, Rectangle parentViewRect, Point hintPoint);
    }
}
