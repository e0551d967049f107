/*
 * Wraps an IconButton in a top-bar item whose clickability depends on both an outer
 * DelegateCommand and its own IsEnabled flag. The button gets an inner command that checks both.
 * Whenever either changes, the button's command is told to re-evaluate. A click runs the outer
 * command with this item as the parameter, then raises Clicked.
 */
namespace VelbeVik.Controls.TopBar.TopBarDynamicItem
{
    using System;
    using VelbeVik.Controls.BasicControls;
    using VelbeVik.Services.Utilities;

    public class TopBarItem
    {
        public TopBarItem(IconButton iconButton)
        {
            IconButton = iconButton ?? throw new ArgumentNullException(nameof(iconButton));
            // With no outer Command set, the button cannot execute. This command is assigned
            // before IsEnabled so that the setter's ChangeCanExecute call has a command to
            // refresh.
            IconButton.Command = new DelegateCommand(ClickAction, () => (_command?.CanExecute(this) ?? false) && IsEnabled);
            IsVisible = true;
            IsEnabled = true;
        }

        public IconButton IconButton { get; }

        public event EventHandler<bool> IsVisibleChanged;

        public bool IsVisible
        {
            get => IconButton?.IsVisible ?? false;
            set
            {
                // Only a real change updates the button, so IsVisibleChanged fires once per
                // transition.
                if (!(IconButton is null) && this.IsVisible != value)
                {
                    this.IconButton.IsVisible = value;
                    IsVisibleChanged?.Invoke(this, value);
                }
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                IconButton.Command.ChangeCanExecute();
            }
        }

        private DelegateCommand _command;
        private bool _isEnabled;

        public event EventHandler Clicked;

        public DelegateCommand Command
        {
            get => _command;
            set
            {
                var oldCommand = _command;
                _command = value;
                // The handler is moved from the old command to the new one, so only the current
                // command's CanExecuteChanged refreshes the button.
                if (!(oldCommand is null))
                {
                    oldCommand.CanExecuteChanged -= CommandCanExecuteChanged;
                }

                if (!(_command is null))
                {
                    _command.CanExecuteChanged += CommandCanExecuteChanged;
                }

                if (!ReferenceEquals(oldCommand, _command))
                {
                    IconButton.Command.ChangeCanExecute();
                }
            }
        }

        private void CommandCanExecuteChanged(object sender, EventArgs eventArgs)
        {
            IconButton.Command.ChangeCanExecute();
        }

        private void ClickAction()
        {
            // A disabled item neither executes the command nor raises Clicked.
            if (IsEnabled)
            {
                Command?.Execute(this);
                Clicked?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
