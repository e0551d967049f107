/*
 * Stack of up to three tool link buttons for a BaseProductViewModel, followed by a view-all button
 * that runs the model's ShowMoreToolsCommand. The whole stack is hidden when the model has no
 * tools.
 */
using System.Linq;
using VelbeVik.Controls.Tools;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class ToolsLinkStack : ButtonStack<SubProductLinkButton>
    {
        #region Constants
        private const int DefaultToolsLinksNumber = 3;
        #endregion

        #region Fields

        private readonly SubProductLinkTextButton _viewAllButton;

        #endregion

        #region Ctor

        public ToolsLinkStack()
        {
            AutomationId = "ToolsLinkStack";

            // Not a child yet; UpdateButtons adds it after the tool buttons.
            _viewAllButton = new SubProductLinkTextButton();
        }

        #endregion

        #region Virtual Methods
        public override void UpdateButtons()
        {
            if (!(BindingContext is BaseProductViewModel context))
            {
                return;
            }

            UpdateButtons(context);
        }

        protected override void Cleanup()
        {
            base.Cleanup();

            TitleLabel.IsVisible = true;
        }

        #endregion

        #region Actions and Methods

        private void UpdateButtons(BaseProductViewModel context)
        {
            // No tools hides the stack and leaves its buttons as they are; any tools make it
            // visible and rebuild it.
            if (context?.Tools.Any() != true)
            {
                IsVisible = false;
                return;
            }

            IsVisible = true;
            Cleanup();

            // Only the first three tools get a ToolItemTemplate, and each runs ShowToolCommand
            // with its own tool as parameter.
            foreach (var item in context.Tools.Take(DefaultToolsLinksNumber))
            {
                var button = new ToolItemTemplate
                {
                    AutomationId = item.ContentName,
                    CommandParameter = item,
                    Command = context.ShowToolCommand,
                    Text = item.Title,
                    Subtitle = item.Subtitle,
                    ImagePath = item.ImageUrl,
                };

                Buttons.Add(button);
                Children.Add(button);
            }

            // The button's OnBindingContextChanged turns this command into its Command.
            _viewAllButton.BindingContext = context.ShowMoreToolsCommand;

            Buttons.Add(_viewAllButton);
            Children.Add(_viewAllButton);

            MakeDirty();
        }

        #endregion
    }
}
