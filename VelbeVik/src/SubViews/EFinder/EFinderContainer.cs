/*
 * Shows EFinderDto search results in a list with a header row, plus a centred message label that
 * sits in the same area. When an EFinderSearchViewModel becomes the binding context, the container
 * loads its EFinders and then reloads them on every SourceChanged event. SetSource decides which
 * message the label shows and when it is visible, and it applies all changes on the main thread.
 * The layout insets the list by a spacing value on each side.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.EFinder;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.SubViews.EFinder
{
    public class EFinderContainer : EmptyTileButton
    {
        private readonly PositionListView _eFinderListView;
        private readonly ExtendedLabel _noResultsCodeExtendedLabel;

        public EFinderContainer()
        {
            base.BackgroundColor = Colors.BackgroundColor();

            // Starts hidden; SetSource sets its text and visibility once a view model is bound.
            _noResultsCodeExtendedLabel = new ExtendedLabel
            {
                Text = "EFinderEnterProductCode".Localize(),
                FontStyle = FontStyleProvider.FSLarger,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };

            Children.Add(_noResultsCodeExtendedLabel);
            // RecycleElement reuses EFinderCell instances, so cells are rebound to new items as
            // they scroll.
            _eFinderListView = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                Header = new EFinderRowButton(true),
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(typeof(EFinderCell)),
                SelectionMode = ListViewSelectionMode.None,
                IsItemClickEnabled = false,
                IsGroupingEnabled = false,
                BackgroundColor = Colors.BackgroundColor()
            };

            Children.Add(_eFinderListView);            
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {

            bool isSmallScreen = AppConstants.IsSmallScreen;
            double margin = AppConstants.ContentMargin;
            // Small screens use the narrower StandardSpace as side spacing; other screens use
            // ContentMargin.
            double spacing = isSmallScreen ? AppConstants.StandardSpace : AppConstants.ContentMargin;
            double actualWidth = width - 2 * -SafeArea.HorizontalMargins;
            // Example: width 400 with spacing 16 gives a 368-wide list placed at x = (400 - 368) /
            // 2 = 16.
            double layoutContentWidth = width - spacing * 2;

            if (shouldLayout)
            {
                // The list starts below the top margin, and its height is reduced by that margin
                // so it ends at the bottom edge.
                _eFinderListView.Layout(new Rectangle((width - layoutContentWidth) / 2, margin, layoutContentWidth, height - margin));
                _noResultsCodeExtendedLabel.Layout(new Rectangle((width - actualWidth) / 2, margin, actualWidth, height));
            }
            // Reports the full offered size whether or not children were laid out.
            return new Size(width, height);

        }

        protected override void OnBindingContextChanged()
        {
            // Any other context type is ignored, and the current list stays as it is.
            var context = BindingContext as EFinderSearchViewModel;
            if (context == null)
            {
                return;
            }

            // The first fill always shows the enter-code prompt, whatever the view model's search
            // text is.
            SetSource(context.EFinders, true);

            context.SourceChanged += ContextOnSourceChanged;
        }

        private void ContextOnSourceChanged(object sender, bool e)
        {
            var context = sender as EFinderSearchViewModel;
            if (context != null)
            {
                // firstSet is true while the search text is null, empty or shorter than 3
                // characters. For example, "ab" keeps the prompt, while "abc" with no results
                // switches to the no-items text.
                SetSource(context.EFinders, string.IsNullOrEmpty(context.TextToSearch) || context.TextToSearch.Length < 3);
            }
        }

        private void SetSource(IList<EFinderDto> source, bool firstSet)
        {
            // The callback can come from a non-UI thread, so the list and the label are only
            // touched inside the main-thread callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                _eFinderListView.ItemsSource = source;
                // The list is hidden when the source is empty, which leaves only the label
                // visible.
                _eFinderListView.IsVisible = source.Any();
                if (firstSet)
                {
                    _noResultsCodeExtendedLabel.Text = "EFinderEnterProductCode".Localize();
                    // In this branch the prompt is shown even if the source has items, so the
                    // label and the list are both visible.
                    _noResultsCodeExtendedLabel.IsVisible = true;
                }
                else
                {
                    _noResultsCodeExtendedLabel.Text = "EFinderNoItems".Localize();
                    _noResultsCodeExtendedLabel.IsVisible = !source.Any();
                }
            });
        }
    }
}
