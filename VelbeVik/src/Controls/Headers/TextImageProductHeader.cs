/*
 * A product header that places a selectable description and a product image below the base
 * header's content. Binding to a BaseProductViewModel sets the image path, with its focal point
 * taken from AppConstants, and the trimmed description. On small screens the image is a centred
 * square above the description. Otherwise the description sits left and the image right, sized
 * from the description and the image's aspect ratio. A change in image size marks the layout
 * dirty, because that ratio feeds the next layout.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Headers
{
    public class TextImageProductHeader : BaseProductHeader
    {
        private readonly FocalImageButton _image;

        private readonly ExtendedLabel _description;

        public TextImageProductHeader()
        {
            _image = new FocalImageButton
            {
                ScalingMode = ScalingModeKind.Fill,
                FocalPoint = new Point(1, 1)
            };

            Children.Add(_image);

            // This handler is removed in RecycleControl.
            _image.ImageSizeChanged += OnImageSizeChanged;

            _description = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                IsSelectable = true
            };
            Children.Add(_description);

            TitleBar.TopSpacing = () => AppConstants.IsSmallScreen ? 0 : AppConstants.ContentMargin;
        }

        private void OnImageSizeChanged(object sender, FocalImageButton.SizeChangedEventArgs sizeChangedEventArgs)
        {
            MakeDirty();
        }

        public override void RecycleControl()
        {
            _image.ImageSizeChanged -= OnImageSizeChanged;
            base.RecycleControl();
        }

        public string ImageFileName
        {
            set
            {
                // The same path skips the focal point, the re-subscription and the relayout.
                if (value == _image.ImagePath)
                {
                    return;
                }

                var focalPoint = AppConstants.GetFocalPoint(value);

                // Removing before adding keeps at most one handler attached, and re-attaches it if
                // RecycleControl removed it.
                _image.ImageSizeChanged -= OnImageSizeChanged;
                _image.ImageSizeChanged += OnImageSizeChanged;

                _image.ImagePath = value;

                _image.FocalPoint = focalPoint;

                MakeDirty();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (base.BindingContext is BaseProductViewModel viewModel)
            {
                var element = viewModel.Element;

                ImageFileName = element.ImageLocalPath;
                // Trailing whitespace is removed, but only leading newlines; leading spaces stay.
                _description.Text = viewModel.Description.TrimEnd().TrimStart('\n');
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var bestSize = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
            var bestHeight = bestSize.Height;

            // The description width leaves a margin on both sides on small screens and on one side
            // otherwise.
            var maxDescriptionWidth = AppConstants.IsSmallScreen ? SectionWidth - AppConstants.ContentMargin * 2 : SectionWidth - AppConstants.ContentMargin;

            var descriptionSize = _description.MeasureText(maxDescriptionWidth, height);

            if (AppConstants.IsSmallScreen)
            {
                double imageSize;

                // The square image takes the description's measured width when it is narrower than
                // the section minus two margins, and half the section width otherwise.
                if (descriptionSize.Width < SectionWidth - AppConstants.ContentMargin * 2)
                {
                    imageSize = descriptionSize.Width;
                }
                else
                {
                    imageSize = SectionWidth / 2;
                }

                if (shouldLayout)
                {
                    // The image is centred horizontally, followed by a StandardSpace and then the
                    // description.
                    _image.Layout(GetBounds((width - imageSize) / 2, bestHeight, imageSize, imageSize));

                    _description.Layout(GetBounds(AppConstants.ContentMargin,
                       bestHeight + imageSize + AppConstants.StandardSpace, descriptionSize.Width,
                        descriptionSize.Height));
                }

                // Height here includes the standard space placed between image and description.
                bestHeight += descriptionSize.Height + imageSize + AppConstants.StandardSpace + Margin.Bottom;
            }
            else
            {
                // The image height is the smaller of the description's height and width, capped by
                // the room right of the section, with MinimumProductImageSize as a floor. For
                // example, a 300×120 description with 200 of room and a minimum of 80 gives 120.
                var reducedSize = Math.Min(descriptionSize.Height, descriptionSize.Width);

                reducedSize = Math.Min(reducedSize, width - SectionWidth - SectionMargin - AppConstants.ContentMargin);
                reducedSize = Math.Max(reducedSize, AppConstants.MinimumProductImageSize);


                double imageWidth;

                //resize image rectangle based on background image aspect ratio 
                var aspectRatio = _image.ImageSize.Height != 0
                    ? _image.ImageSize.Width / _image.ImageSize.Height
                    : 1;
                imageWidth = reducedSize * aspectRatio;

                // The width is capped at half the header minus two margins; for example, width
                // 1000 with margin 16 gives 468.
                var maxDescriptionImageWidth = 0.5 * width - AppConstants.ContentMargin * 2f;

                if (imageWidth > maxDescriptionImageWidth)
                {
                    imageWidth = maxDescriptionImageWidth;
                }

                // The description is re-measured in the width left over once the image is placed,
                // so it wraps around it.
                descriptionSize = _description.Measure(width - imageWidth - SectionMargin - 2f * AppConstants.ContentMargin, height).Request;

                if (shouldLayout)
                {
                    _description.Layout(GetBounds(AppConstants.ContentMargin, bestHeight, descriptionSize.Width, descriptionSize.Height));

                    //layout on x to the right
                    var offsetX = width - imageWidth - AppConstants.ContentMargin;
                    _image.Layout(GetBounds(offsetX, bestHeight, imageWidth, reducedSize));
                }

                // The height grows by the taller of the description and the image, plus the bottom
                // margin.
                bestHeight += Math.Max(descriptionSize.Height, reducedSize) + Margin.Bottom;
            }

            return new Size(width, bestHeight);
        }
    }
}
