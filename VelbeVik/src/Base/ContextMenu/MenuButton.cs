/*
 * Pairs a menu action with the icon button that shows it. An active flag starts false and changes
 * only through Activate and Deactivate, and Command reads and writes straight through to the
 * button.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Base.ContextMenu
{
    public class MenuButton
    {
        public MenuButton(MenuAction action, IconButton button)
        {
            Action = action;
            Button = button ?? throw new System.ArgumentNullException(nameof(button));

            IsActive = false;
        }

        public MenuAction Action { get; }

        public IconButton Button { get; }


        public bool IsActive { get; private set; }

        public DelegateCommand Command
        {
            get => Button.Command;
            set => Button.Command = value;
        }

        public void Activate()
        {
            IsActive = true;
        }

        public void Deactivate()
        {
            IsActive = false;
        }

        /// <summary>
        /// Lets a MenuButton be passed where an IconButton is expected; a null MenuButton converts
        /// to null.
        /// </summary>
        public static implicit operator IconButton(MenuButton button) => button?.Button;
    }
}
