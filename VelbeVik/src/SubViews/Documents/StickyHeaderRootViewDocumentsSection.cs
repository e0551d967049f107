/*
 * A list section that shows at most five document lines taken from its binding context. When there
 * are more than five, it adds a "more documents" button below them. Each binding-context change
 * takes a new slice of items, creates or removes the button, hides the section when it has no
 * items, and marks it for layout. The layout override stacks the base list height, then the button
 * height, then a trailing margin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities.Image;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Documents
{
    public class StickyHeaderRootViewDocumentsSection : SingleLineListSection
    {
        private GoToButton _goToButton;

        private bool _hasMoreDocuments = false;

        public StickyHeaderRootViewDocumentsSection(string automationId)
        {
            AutomationId = automationId;
            BackgroundColor = Colors.ControlsBackgroundColor();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A binding context that is not a sequence of SingleLineItem leaves the section as it
            // was.
            if (!(BindingContext is IEnumerable<SingleLineItem> itemsSource))
                return;

            // The sequence is copied to a list, so Count is cheap and the five-item slice reads a
            // fixed snapshot.
            var itemSourceSize = itemsSource.ToList();

            Items = itemSourceSize.Take(5);

            // For example, seven items show five lines plus the button. Exactly five items show
            // all five and remove any existing button.
            if (itemSourceSize.Count > 5)
            {
                if(_goToButton == null)
                {
                    _goToButton = new GoToButton()
                    {
                        AutomationId = "DocumentsSectionMoreBtn",
                        Icon = SvgImageProvider.ShowMoreIconSource,
                        BackgroundColor = Colors.ControlsBackgroundColor(),
                        TranslationKey = "ProductView_MoreDocuments"
                    };
                    Children.Add(_goToButton);
                    _hasMoreDocuments = true;
                }
                // The command is reassigned on every rebind, so the button uses whatever
                // ShowMoreDocumentsCommand holds at that moment.
                _goToButton.Command = ShowMoreDocumentsCommand;
            }
            else if(_goToButton != null)
            {
                _hasMoreDocuments = false;
                Children.Remove(_goToButton);
                _goToButton = null;
            }

            IsVisible = Items?.Any() == true;

            MakeDirty();
            // A section that has already been laid out is forced to lay out again so the new
            // content appears. Before the first layout, only the dirty mark is set.
            if(PerformedLayout)
            {
                ForceLayout();
            }
        }

        public DelegateCommand ShowMoreDocumentsCommand
        {
            get;
            set;
        }

        protected override Size OnGoodLayout(Double width, Double height, Boolean shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            // With no items and no more-documents flag, the section collapses to zero height.
            if (Items == null || !Items.Any())
            {
                if (!_hasMoreDocuments)
                    return new Size(width, 0);
            }

            var constraint = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);

            double totalHeight = constraint.Height;

            if (_goToButton != null)
            {
                var goButtonHeight = _goToButton.Measure(ControlWidth, height).Request;

                if (shouldLayout)
                {
                    // The button sits directly under the base list at the height it reported,
                    // offset by the margin plus the left safe-area inset.
                    _goToButton.Layout(GetBounds(new Point(AppConstants.ContentMargin + SafeArea.Left, totalHeight), goButtonHeight));
                }
                totalHeight += goButtonHeight.Height;
            }

            // A content margin is added below the last child.
            return new Size(width, totalHeight + AppConstants.ContentMargin);
        }
    }
}
