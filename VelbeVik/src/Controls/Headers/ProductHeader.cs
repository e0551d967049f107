/*
 * Adds a product image with a focal point, an optional logo and a benefits section below the
 * content that BaseProductHeader lays out. Binding to a BaseProductViewModel sets the image path,
 * the benefit items and the logo. Each of these setters, and each image size change, calls
 * MakeDirty so the layout runs again. OnGoodLayout starts below the base height and stacks logo,
 * image and benefits on small screens. On larger screens it places the benefits on the left and
 * the logo and image on the right, using the image's aspect ratio.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.SubSections;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using System;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.Controls.Headers;

public class ProductHeader : BaseProductHeader
{
    public ProductHeader()
    {
        _image = new FocalImageButton
        {
            ScalingMode = ScalingModeKind.Fit
        };
        // A change in the loaded image size marks the header dirty, so the next layout uses the
        // real aspect ratio.
        _image.ImageSizeChanged += ImageSourceChanged;
        Children.Add(_image);

        _logoImage = new Image();
        Children.Add(_logoImage);

        _benefits = new ProductBenefitsSection(false)
        {
            Title = "ProductPage_BenefitsTitle".Localize()
        };
        Children.Add(_benefits);

        // The title bar's top spacing is one ContentMargin, or 0 on small screens.
        TitleBar.TopSpacing = GetTopSpacing;
    }

    private void ImageSourceChanged(object sender, FocalImageButton.SizeChangedEventArgs e)
    {
        MakeDirty();
    }

    public override void RecycleControl()
    {
        // The image handler is removed before recycling, so a recycled header no longer reacts to
        // image size changes.
        _image.ImageSizeChanged -= ImageSourceChanged;
        base.RecycleControl();
    }

    public string LogoFileName
    {
        get => _logoFileName;
        set
        {
            _logoFileName = value;

            _logoImage.Source = ImageSourceFactory.GetImageSource(value);
            MakeDirty();
        }
    }

    private static double GetTopSpacing()
    {
        if (!AppConstants.IsSmallScreen)
            return AppConstants.ContentMargin;

        return 0;
    }

    public string ImageFileName
    {
        set
        {
            // Assigning the current path again does nothing, which skips the focal point lookup
            // and the relayout.
            if (value == _image.ImagePath)
                return;

            var image = AppConstants.GetFocalPoint(value);

            _image.ImagePath = value;
            _image.FocalPoint = image;

            MakeDirty();
        }
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        if (!(BindingContext is BaseProductViewModel ctx))
            return;

        var element = ctx.Element;

        // Removing the handler before adding it keeps exactly one subscription across rebinding
        // and after RecycleControl.
        _image.ImageSizeChanged -= ImageSourceChanged;
        _image.ImageSizeChanged += ImageSourceChanged;
        ImageFileName = element.ImageLocalPath;

        _benefits.HasMargins = false;
        _benefits.Items = element.ContentItem.Benefits.ToList();

        // An empty logo path clears the earlier logo, so a rebound header shows no logo.
        if (!string.IsNullOrEmpty(ctx.Element.LogoPath))
            LogoFileName = ctx.Element.LogoPath;
        else
        {
            _logoFileName = null;
            _logoImage.Source = null;
            MakeDirty();
        }
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
        var size = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
        var position = size.Height;

        // The benefits are first measured at SectionWidth; the small-screen branch uses this
        // measure directly.
        var requestedSize = _benefits.Measure(SectionWidth, height, SafeArea).Request;

        if (AppConstants.IsSmallScreen)
        {
            var logoSpace = string.IsNullOrEmpty(LogoFileName) ? 0 : 50 + AppConstants.ContentMargin / 2;

            double imageSize;

            // The image side is the benefits width if that is narrower than SectionWidth minus two
            // margins, or else half of SectionWidth. With SectionWidth 360 and margin 16 the limit
            // is 328, so 300 stays 300 while 340 gives 180.
            if (requestedSize.Width < SectionWidth - AppConstants.ContentMargin * 2)
                imageSize = requestedSize.Width;
            else
                imageSize = SectionWidth / 2;

            if (shouldLayout)
            {
                if (!string.IsNullOrEmpty(LogoFileName))
                    _logoImage.Layout(GetBounds((width - 180) / 2, position, 180, 50));

                _image.Layout(GetBounds((width - imageSize) / 2, position + logoSpace, imageSize, imageSize));

                _benefits.Layout(
                    GetBounds(0, position + imageSize + logoSpace + AppConstants.StandardSpace, requestedSize.Width, requestedSize.Height),
                    SafeArea);
            }

            position += logoSpace + requestedSize.Height + imageSize + AppConstants.StandardSpace;
        }
        else
        {
            // The image height is the smaller of the benefits' height and width, then limited by
            // the space beside the section, then raised to at least MinimumProductImageSize.
            var sizeLimit = Math.Min(requestedSize.Height, requestedSize.Width);
            sizeLimit = Math.Min(sizeLimit, width - SectionWidth - SectionMargin - AppConstants.ContentMargin);
            sizeLimit = Math.Max(sizeLimit, AppConstants.MinimumProductImageSize);

            // An image height of 0 before loading falls back to a ratio of 1, which avoids a
            // division by zero.
            var aspectRatio = _image.ImageSize.Height != 0 ? _image.ImageSize.Width / _image.ImageSize.Height : 1f;
            var imageWidth = sizeLimit * aspectRatio;
            // The width is capped at half the header minus two margins: height 200 at ratio 1.5
            // gives 300, which width 500 and margin 20 cut down to 210.
            var maximumImageWidth = 0.50 * width - AppConstants.ContentMargin * 2;

            if (imageWidth > maximumImageWidth)
            {
                imageWidth = maximumImageWidth;
            }

            // The benefits are measured again in the width left beside the image.
            requestedSize = _benefits.Measure(width - imageWidth - SectionMargin, height, MeasureFlags.None).Request;

            var logoSpace = 0.0;
            if (!string.IsNullOrEmpty(LogoFileName))
                logoSpace = 50 + AppConstants.ContentMargin;

            if (shouldLayout)
            {
                _benefits.Layout(GetBounds(0, position, requestedSize.Width, requestedSize.Height), SafeArea);

                if (!string.IsNullOrEmpty(LogoFileName))
                    _logoImage.Layout(GetBounds(width - 180 - AppConstants.ContentMargin, position, 180, 50));

                _image.Layout(GetBounds(width - imageWidth - AppConstants.ContentMargin, position + logoSpace, imageWidth, sizeLimit));
            }

            // The block is as tall as the taller of the benefits and the logo plus image.
            position += Math.Max(requestedSize.Height, logoSpace + sizeLimit);
        }

        return new Size(width, position);
    }

    private readonly FocalImageButton _image;

    private readonly ProductBenefitsSection _benefits;

    private readonly Image _logoImage;

    private string _logoFileName;
}
