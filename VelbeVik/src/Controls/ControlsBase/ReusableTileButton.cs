/*
 * A non-drawn tile base whose recycling recurses into every reusable child before marking itself
 * dirty.
 */
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.Controls.ControlsBase
{
    public abstract class ReusableTileButton : TileButtonBase2, IReusableTileButton
    {
        public virtual void RecycleControl()
        {         
            foreach (var reusableTileButton in Children.OfType<IReusableTileButton>())
            {
                reusableTileButton.RecycleControl();
            }

            MakeDirty();
        }

        protected override bool IsDrawable => false;
    }
}
