/*
 * Base for popout menus: clears the children added by the base constructor and starts with a black
 * background.
 */
using VelbeVik.Controls.ControlsBase;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    public abstract class PopoutMenuBase : TileButtonBase2
    {
        protected PopoutMenuBase()
        {
            Children.Clear();
            BackgroundColor = AppConstants.ColorBlack;
        }
    }
}
