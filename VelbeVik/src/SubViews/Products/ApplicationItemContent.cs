using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Headers;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    /// <summary>
    /// Header tile for an application: a challenge/solution text section beside or below an image.
    /// Its height is built up by layout, starting from what the base header uses.
    /// </summary>
    public class ApplicationItemContent : BaseProductHeader
	{
	    readonly FocalImageButton _image;
		ChallengeSolutionSection _challengeSolutionSection;
	    bool _ourSolutionVisible;

	    public ApplicationItemContent()
		{
			// FocalPoint (1, 1) anchors the fitted image to its bottom-right corner.
			_image = new FocalImageButton {ScalingMode = ScalingModeKind.Fit, FocalPoint = new Point(1, 1)};
			_image.ImageSizeChanged += OnImageSizeChanged;

			_challengeSolutionSection = new ChallengeSolutionSection();
			Children.Add(_challengeSolutionSection);

			TitleLabel.FontStyle = FontStyleProvider.FSTileTitle;
			Children.Add(_image);
			
			// Small screens drop the title bar's top spacing to zero. Other screens use the
			// content margin.
			TitleBar.TopSpacing = () => AppConstants.IsSmallScreen ? 0 : AppConstants.ContentMargin;
		}

	    // When image size is known, re-layout the control
	    private void OnImageSizeChanged(object sender, FocalImageButton.SizeChangedEventArgs sizeChangedEventArgs)
	    {
	        // Layout reads _image.ImageSize for the aspect ratio, so a size that arrives after the
	        // first pass must trigger a fresh layout.
	        MakeDirty();
	    }

	    protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

		    if (!(BindingContext is BaseProductViewModel context))
		        return;

		    _image.ImageSizeChanged -= OnImageSizeChanged;
		    _image.ImageSizeChanged += OnImageSizeChanged;
		    _image.ImagePath = context.Element.ImageLocalPath;

		    TitleLabel.Text = "Application_ChallengeSolution_Title".Localize();
		    TitleLabel.FontStyle = FontStyleProvider.FSTileTitle;

		    // Checked again so a null section never receives the binding context below.
		    if (_challengeSolutionSection == null)
		    {
		        _challengeSolutionSection = new ChallengeSolutionSection();
		        Children.Add(_challengeSolutionSection);
		    }

		    // Captured here because layout reads it. The title and text section are only laid out
		    // when this is true.
		    _ourSolutionVisible = context.OurSolutionVisible;
            _challengeSolutionSection.BindingContext = context.Element.ContentItem.ApplicationDetails.CustomerChallenges;
		}

	    public override void RecycleControl()
	    {
	        // Detach before recycling so a reused or discarded control no longer re-lays out when
	        // the old image's size arrives.
	        _image.ImageSizeChanged -= OnImageSizeChanged;
	        base.RecycleControl();
	    }

	    /// <summary>
	    /// Returns the full width and the accumulated height, rounded. With shouldLayout false it
	    /// only measures and positions nothing.
	    /// </summary>
	    protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
			Utilities.Layout.MeasureConstraint measureConstraint)
		{
			var calc = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
			var availableHeight = calc.Height;

			// Small screens lose a margin on both sides; larger screens lose only one.
			var internalWidth = AppConstants.IsSmallScreen ? SectionWidth - AppConstants.ContentMargin * 2 : SectionWidth - AppConstants.ContentMargin;
		    var titleSize = TitleLabel.MeasureText(internalWidth, height);
		    var leftSectionSize = MeasureLeftSection(internalWidth, height);
		    
			if (AppConstants.IsSmallScreen)
			{
				// Layout Image/Challenge Label
				// First, calculate left section size, use it as height/width if it is smaller than the section width without margins
				double imageSize;
				// Square image: its side is the text section's measured width, when that fits
				// inside the section minus both margins. Otherwise it is half the section width.
				if (leftSectionSize.Width < SectionWidth - AppConstants.ContentMargin * 2)
				{
					imageSize = leftSectionSize.Width;
					if (shouldLayout) _image.Layout(GetBounds(width - imageSize - AppConstants.ContentMargin, calc.Height, imageSize, imageSize));
				}
				else
				{
					// Fallback, use 1/2 of the section width, margin based on section margin
					imageSize = SectionWidth / 2;
					// Horizontally centres an image half the section width wide. For example,
					// width 800 and SectionWidth 400 give x = (800 - 200) / 2 = 300.
					if (shouldLayout) _image.Layout(GetBounds((width - SectionWidth / 2) / 2, calc.Height, imageSize, imageSize));
				}
				
				// Add the image/challenge label height to the available layout height
				availableHeight += imageSize + AppConstants.StandardSpace;

				// Layout 'Our Solution' section, if it is there...
				if (_ourSolutionVisible)
				{
				    if (shouldLayout)
				        TitleLabel.Layout(GetBounds(new Point(AppConstants.ContentMargin, availableHeight), titleSize));
				    availableHeight += titleSize.Height + AppConstants.StandardSpace;

				    if (shouldLayout)
				        LayoutLeftSection(GetBounds(new Point(AppConstants.ContentMargin, availableHeight), leftSectionSize));
				    availableHeight += leftSectionSize.Height;
				}
			}
			else
			{
				// Layout 'our solution' section, if available
				if (_ourSolutionVisible)
				{
				    if (shouldLayout)
				        TitleLabel.Layout(GetBounds(new Point(AppConstants.ContentMargin, availableHeight), titleSize));
				    availableHeight += titleSize.Height + AppConstants.StandardSpace;
				}
			    
				// Calculate available image size
				var maxImageSize = Math.Min(leftSectionSize.Height, leftSectionSize.Width);
				// Caps the image to the space left beside the section. Then a floor of
				// MinimumProductImageSize is applied, so the floor wins even when little space is
				// left.
				maxImageSize = Math.Min(maxImageSize, width - SectionWidth - SectionMargin - AppConstants.ContentMargin);
				maxImageSize = Math.Max(maxImageSize, AppConstants.MinimumProductImageSize);

				// calculate the aspect ratio of the image
				double imageAspectRatio = _image.ImageSize.Height != 0
					? _image.ImageSize.Width / _image.ImageSize.Height
					: 1;

				// calculate the actual width of the image, should it fill 'maxImageSize' height
				var fillerImageWidth = maxImageSize * imageAspectRatio;

				// calculate an upper limit for the image width, as 50% of the total width
				// the final image width should fall between max height and this upper limit
				double maxFillerImageWidth = 0.5 * width - AppConstants.ContentMargin * 2;

				// use the stricter constraint, based on both width and height
				if (fillerImageWidth > maxFillerImageWidth)
					fillerImageWidth = maxFillerImageWidth;

				// re-calculate left section width based on the adjusted width constraint for the image
				leftSectionSize = MeasureLeftSection(width - fillerImageWidth - SectionMargin - AppConstants.ContentMargin * 2, height);

				// layout left text section
				if (shouldLayout)
				{
					// When the solution is hidden, the text section is measured but never
					// positioned.
					if (_ourSolutionVisible)
					    LayoutLeftSection(GetBounds(AppConstants.ContentMargin, availableHeight, leftSectionSize.Width,
					        leftSectionSize.Height));

				    // layout image
				    if (shouldLayout)
				        _image.Layout(GetBounds(width - fillerImageWidth - AppConstants.ContentMargin, availableHeight,
				            fillerImageWidth, maxImageSize));
				}

				// update back the available height
				availableHeight += Math.Max(leftSectionSize.Height + AppConstants.StandardSpace, maxImageSize);
			}

			return new Size(width, Math.Round(availableHeight));
		}

	    /// <summary>
	    /// Returns the requested size only. Measuring does not position the section.
	    /// </summary>
	    Size MeasureLeftSection(double availableWidth, double availableHeight)
	    {
	        var measureResult = _challengeSolutionSection.Measure(availableWidth, availableHeight);
	        return measureResult.Request;
	    }

	    void LayoutLeftSection(Rectangle bounds)
	    {
	        _challengeSolutionSection.Layout(bounds);
	    }
	}
}
