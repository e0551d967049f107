/*
 * Header for a product line that shows the description as its title together with a product image.
 * The image path comes from the bound view model's element, and both path changes and image size
 * changes call MakeDirty. Layout depends on AppConstants.IsSmallScreen: small screens stack a
 * square image above the title, while larger screens put the title on the left and the image on
 * the right, sized from the title height and the image's aspect ratio. The size-changed handler is
 * detached on recycle and attached again on each binding context change.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Headers;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class ProductLineHeader : BaseProductHeader
    {
        /// <summary>
        /// Starts with focal point (1, 1); each new image path replaces it.
        /// </summary>
        private readonly FocalImageButton _image;

        public ProductLineHeader()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
            _image = new FocalImageButton
            {
                ScalingMode = ScalingModeKind.Fit,
                FocalPoint = new Point(1, 1)
            };
            _image.ImageSizeChanged += OnImageSizeChanged;

            Children.Add(_image);

            // Top spacing is zero on small screens and ContentMargin otherwise.
            TitleBar.TopSpacing = GetTopSpacing;
        }

        private void OnImageSizeChanged(object sender, FocalImageButton.SizeChangedEventArgs sizeChangedEventArgs)
        {
            MakeDirty();
        }

        private double GetTopSpacing()
        {
            if (AppConstants.IsSmallScreen)
            {
                return 0;
            }

            return AppConstants.ContentMargin;
        }

        /// <summary>
        /// Write-only; the same path is ignored, and the focal point for a new path is looked up
        /// before either value is assigned.
        /// </summary>
        public string ImageFileName
        {
            set
            {
                if (value == _image.ImagePath)
                {
                    return;
                }

                Point focalPoint = AppConstants.GetFocalPoint(value);
                _image.ImagePath = value;
                _image.FocalPoint = focalPoint;

                MakeDirty();
            }
        }

        public override void RecycleControl()
        {
            // Detached on recycle; attached again when a new binding context arrives.
            _image.ImageSizeChanged -= OnImageSizeChanged;
            base.RecycleControl();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Removing before adding keeps a single subscription when the binding context changes
            // without a recycle in between.
            _image.ImageSizeChanged -= OnImageSizeChanged;
            _image.ImageSizeChanged += OnImageSizeChanged;

            BaseProductViewModel productViewModel = BindingContext as BaseProductViewModel;
            if (productViewModel == null)
            {
                return;
            }

            var element = productViewModel.Element;
            // An empty or whitespace description falls back to fixed placeholder text.
            TitleLabel.Text = string.IsNullOrWhiteSpace(element.Description) ? "Placeholder text" : element.Description;
            ImageFileName = element.ImageLocalPath;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            Size baseSize = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
            double y = baseSize.Height;

            // Small screens subtract two content margins from the section width and larger screens
            // subtract one.
            double titleWidth = AppConstants.IsSmallScreen ? SectionWidth - AppConstants.ContentMargin * 2 : SectionWidth - AppConstants.ContentMargin;
            Size titleSize = TitleLabel.MeasureText(titleWidth, height);
            // The title height is raised to at least 200, which also sets a floor for the image
            // sized from it.
            titleSize.Height = Math.Max(titleSize.Height, 200);

            if (AppConstants.IsSmallScreen)
            {
                double imageSize;
                // The square image side is the title height if that fits the available width,
                // centered; otherwise it is the full available width. For example, SectionWidth
                // 360 and margin 16 give 328 available, so a 200-high title yields a 200 image at
                // x = 80.
                if (titleSize.Height < (SectionWidth - AppConstants.ContentMargin * 2))
                {
                    imageSize = titleSize.Height;
                    if (shouldLayout)
                    {
                        _image.Layout(GetBounds((SectionWidth - titleSize.Height) / 2.0, y, imageSize, imageSize));
                    }
                }
                else
                {
                    imageSize = SectionWidth - AppConstants.ContentMargin * 2;
                    if (shouldLayout)
                    {
                        _image.Layout(GetBounds(AppConstants.ContentMargin, y, imageSize, imageSize));
                    }
                }

                y += imageSize + AppConstants.StandardSpace;
                if (shouldLayout)
                {
                    TitleLabel.Layout(GetBounds(AppConstants.ContentMargin, y, titleSize.Width, titleSize.Height));
                }

                y += titleSize.Height;
            }
            else
            {
                // The side is the smaller of title height and width, capped by the width left
                // beside the section, and then raised to MinimumProductImageSize; the Max comes
                // last, so the minimum wins over the cap.
                double productImageSize = Math.Min(titleSize.Height, titleSize.Width);
                productImageSize = Math.Min(productImageSize, width - (SectionWidth + SectionMargin + AppConstants.ContentMargin));
                productImageSize = Math.Max(productImageSize, AppConstants.MinimumProductImageSize);

                // The aspect ratio comes from the loaded image, or is 1 while its height is 0. The
                // width is capped at half the view width minus two margins; for example, a width
                // of 1000 with margin 16 gives 468.
                double aspectRatio = _image.ImageSize.Height != 0 ? _image.ImageSize.Width / _image.ImageSize.Height : 1.0;
                double imageWidth = productImageSize * aspectRatio;
                double maxImageWidth = 0.50 * width - AppConstants.ContentMargin * 2;
                if (imageWidth > maxImageWidth)
                {
                    imageWidth = maxImageWidth;
                }

                // The title is measured again for the width left beside the image, replacing the
                // earlier estimate.
                titleSize = TitleLabel.Measure(width - imageWidth - SectionMargin - AppConstants.ContentMargin * 2, height).Request;
                if (shouldLayout)
                {
                    TitleLabel.Layout(GetBounds(AppConstants.ContentMargin, y, titleSize.Width, titleSize.Height));
                    _image.Layout(GetBounds(width - imageWidth - AppConstants.ContentMargin, y, imageWidth, productImageSize));
                }
                // The row is as tall as the taller of the title and the image.
                y += Math.Max(titleSize.Height, productImageSize);
            }

            return new Size(width, y);
        }
    }
}
