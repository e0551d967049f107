/*
 * Lists the highlight documents of a bound BaseProductViewModel as a single-line list section.
 * When the model reports more documents, it adds a go-to button below the list, bound to
 * ShowMoreDocumentsCommand. The button is created once and reused while more documents remain, and
 * removed when they do not. Layout collapses the section to zero height when there is neither a
 * highlight nor a button.
 */
using System.Linq;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class DocumentsSection : SingleLineListSection
    {
        private GoToButton _goToButton;
        private bool _hasMoreDocuments;

        public DocumentsSection()
        {
            AutomationId = "DocumentsSection";
            Title = "ProductView_DocumentsSection_Title".Localize();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var context = BindingContext as BaseProductViewModel;
            if (context == null)
            {
                return;
            }

            Items = context.Highlights;

            if (context.HasMoreDocuments)
            {
                // The button is created only once; later bindings only replace its command.
                if (_goToButton == null)
                {
                    _goToButton = new GoToButton
                    {
                        AutomationId = "DocumentsSectionMoreBtn",
                        Icon = SvgImageProvider.ShowMoreIconSource,
                        BackgroundColor = System.Drawing.Color.Transparent,
                        TranslationKey = "ProductView_MoreDocuments"
                    };
                    Children.Add(_goToButton);
                    _hasMoreDocuments = true;
                }

                _goToButton.Command = context.ShowMoreDocumentsCommand;
            }
            else
            {
                _hasMoreDocuments = false;
                if (_goToButton != null)
                {
                    Children.Remove(_goToButton);
                    _goToButton = null;
                }
            }

            // Visible when there are highlights or a link to more documents.
            IsVisible = (Items?.Any() ?? false) || _hasMoreDocuments;

            MakeDirty();
            if (PerformedLayout)
            {
                ForceLayout();
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // With no highlights but more documents, base layout still runs so the button can be
            // placed below it.
            if (Items == null || !Items.Any())
            {
                if (!_hasMoreDocuments)
                {
                    return new Size(width, 0);
                }
            }
            var size = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
            var desiredHeight = size.Height;

            if (_goToButton != null)
            {
                // The button is measured at ControlWidth and placed directly under the list,
                // aligned with the content margin plus the safe-area left inset. One ContentMargin
                // is added below whatever was laid out last.
                var goToButtonSize = _goToButton.Measure(ControlWidth, height).Request;
                if (shouldLayout)
                {
                    _goToButton.Layout(GetBounds(new Point(AppConstants.ContentMargin + SafeArea.Left, desiredHeight), goToButtonSize));
                }
                desiredHeight += goToButtonSize.Height;
            }
            return new Size(width, desiredHeight + AppConstants.ContentMargin);
        }
    }
}
