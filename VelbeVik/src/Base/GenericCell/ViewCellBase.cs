/*
 * Base cell for subclasses, holding a shared tile button field and clearing its own Parent each
 * time it disappears.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.ViewModels;

namespace VelbeVik.Base.GenericCell
{
    public abstract class ViewCellBase : Xamarin.Forms.ViewCell
    {
        protected TileButtonBase2 viewButton;

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Parent = null;
        }
    }
}
