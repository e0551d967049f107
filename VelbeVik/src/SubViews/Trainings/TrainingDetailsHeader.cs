/*
 * Builds the header tile of a training's detail page: a title and a word-wrapped description from
 * the bound training item, plus a button that opens the training's web page. Binding fills the
 * labels and decides whether the button stays, and the layout pass reads the button's visibility
 * to decide whether to measure and place it. The title shares its top row with the button, and the
 * description spans the full width below.
 */
using System.ComponentModel;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using Xamarin.Forms;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Trainings
{
    public class TrainingDetailsHeader : TileButton2
    {
        private readonly ExtendedLabel _descriptionLabel;
        private readonly Controls.Buttons.ProductHeaderButton _webPageButton;

        public TrainingDetailsHeader()
        {
            _descriptionLabel = new ExtendedLabel
            {
                FontStyle = Utilities.FontStyleProvider.FSStandard,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
            };
            Children.Add(_descriptionLabel);

            _webPageButton = new Controls.Buttons.ProductHeaderButton
            {
                AutomationId = "Training_WebPageButton",
                Text = "Trainings_WebPage".Localize(),
                IconSource = Utilities.Image.SvgImageProvider.OpenInExternalBrowserButtonIconSource,
            };
            Children.Add(_webPageButton);

            TitleLabel.FontStyle = Utilities.FontStyleProvider.FSHeader;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
        }
        
        protected override void OnBindingContextChanged()
        {
            if (!(BindingContext is TrainingViewItem trainingViewItem))
            {
                return;
            }

            TitleLabel.Text = trainingViewItem.Text;
            _descriptionLabel.Text = trainingViewItem.Description;

            // The command is checked once, with a null parameter; if it cannot run, the button is
            // detached and hidden, and the layout pass tests that hidden flag.
            if (!trainingViewItem.OpenWebPageCommand.CanExecute(null))
            {
                Children.Remove(_webPageButton);
                _webPageButton.IsVisible = false;
            }
            else
            {
                _webPageButton.Command = trainingViewItem.OpenWebPageCommand;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            Utilities.Layout.MeasureConstraint measureConstraint)
        {
            var y = AppConstants.ContentMargin;

            // Title and button each get half the width less two margins, so they fit side by side:
            // with a width of 400 and a margin of 10, each gets 400 / 2 - 20 = 180.
            var availableWidth = width / 2.0 - AppConstants.ContentMargin * 2.0;
            var titleSize = TitleLabel.MeasureText(availableWidth, double.PositiveInfinity);
            // When shouldLayout is false, this is a measure-only pass that computes the same sizes
            // and returns the total without placing anything.
            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(AppConstants.ContentMargin, y, availableWidth, titleSize.Height));
            }

            if (_webPageButton.IsVisible)
            {
                var buttonSize = _webPageButton.GoodMeasure(availableWidth, double.PositiveInfinity,
                    Utilities.Layout.MeasureConstraint.WidthAndHeightUpTo);
                if (shouldLayout)
                {
                    // The button is right-aligned in the title row, with its right edge one margin
                    // in from the tile's edge.
                    _webPageButton.Layout(GetBounds(width - AppConstants.ContentMargin - buttonSize.Width, y,
                        buttonSize.Width, buttonSize.Height));
                }
            }

            // Only the title's height moves y down, plus half a margin of spacing before the
            // description.
            y += titleSize.Height + AppConstants.ContentMargin / 2.0;

            var descriptionSize =
                _descriptionLabel.MeasureText(width - AppConstants.ContentMargin * 2.0, double.PositiveInfinity);

            if (shouldLayout)
            {
                _descriptionLabel.Layout(GetBounds(AppConstants.ContentMargin, y,
                    width - AppConstants.ContentMargin * 2.0, descriptionSize.Height));
            }

            y += descriptionSize.Height + AppConstants.ContentMargin;

            // The fractional part of the height is dropped.
            return new Size(width, System.Math.Truncate(y));
        }

    }
}
