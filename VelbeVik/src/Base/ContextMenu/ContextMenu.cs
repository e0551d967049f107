/*
 * Shows a horizontal row of icon buttons chosen from a view model and a set of menu actions.
 * SelectButtons rebuilds the row from the IContextMenuViewModel binding context in a fixed order:
 * an optional select-all button, an optional download button, then a show-more button.
 * OnGoodLayout places the buttons left to right. Buttons and Children are always updated together.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.AZView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Base.ContextMenu
{
    public class ContextMenu : EmptyTileButton
    {
        protected readonly List<IconButton> Buttons;

        public ContextMenu()
        {
            BackgroundColor = Colors.TopBarsBackgroundColor();
            Buttons = new List<IconButton>();
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Each button gets a ButtonSize square at offset space. With three buttons of size B,
            // they sit at 0, B and 2B, and the menu measures 3B wide by B high. With no buttons
            // the size is 0 by B.
            var space = 0;
            foreach (var button in Buttons)
            {
                button.Layout(GetBounds(space, 0, AppConstants.ButtonSize, AppConstants.ButtonSize));
                space += AppConstants.ButtonSize;
            }

            return new Size(space, AppConstants.ButtonSize);
        }

        public void SelectButtons(IEnumerable<MenuAction> actions)
        {
            var availableActions = actions.ToList();
            var context = BindingContext as IContextMenuViewModel;
            // Without a view model in the binding context, nothing is removed or added, so the
            // previous buttons stay.
            if (context != null)
            {
                foreach (var button in Buttons)
                {
                    Children.Remove(button);
                }

                Buttons.Clear();

                // An empty action set leaves the menu with no buttons at all, not even the
                // show-more button.
                if (!availableActions.Any())
                {
                    return;
                }

                if (context.ShowSelectAllItemsButton())
                {
                    // The icon reflects SelectedAllItems only as it is when the buttons are built.
                    var selectAllItemsButton = new IconButton
                    {
                        Icon = context.SelectedAllItems ? SvgImageProvider.SelectedAllItemsButtonIconSource : SvgImageProvider.SelectAllItemsButtonIconSource,
                        BackgroundColor = Color.Transparent,
                        AutomationId = "ContextMenu_SelectAllAction",
                        Command = context.SelectAllItemsCommand,
                    };
                    Children.Add(selectAllItemsButton);
                    Buttons.Add(selectAllItemsButton);
                }

                // All three conditions must hold: the Download action is requested, the command
                // exists, and the command can currently run with a null parameter.
                if (availableActions.Contains(MenuAction.Download) && context.DownloadCommand != null && context.DownloadCommand.CanExecute(null))
                {
                    var availableOfflineButton = new IconButton
                    {
                        Icon = SvgImageProvider.DownloadIconSource,
                        BackgroundColor = Color.Transparent,
                        AutomationId = "ContextMenu_DownloadAction",
                        Command = context.DownloadCommand,
                    };
                    Children.Add(availableOfflineButton);
                    Buttons.Add(availableOfflineButton);
                }

                var showMoreMenuButton = new IconButton()
                {
                    Icon = SvgImageProvider.ShowMoreContextMenuIcon,
                    BackgroundColor = Color.Transparent,
                    AutomationId = "ContextMenu_ShowMoreAction",
                };
                // The command is assigned after construction because the lambda captures
                // showMoreMenuButton, which its own object initializer cannot refer to yet. The
                // button itself becomes the show-more command's parameter.
                showMoreMenuButton.Command = new DelegateCommand(() => { context.ShowMoreContextMenuCommand.Execute(showMoreMenuButton); });
                Children.Add(showMoreMenuButton);
                Buttons.Add(showMoreMenuButton);
            }
        }
    }
}
