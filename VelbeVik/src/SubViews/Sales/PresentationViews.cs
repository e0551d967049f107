/*
 * Builds the opening and closing slides of the sales presentation. PresentationStartSlideView
 * fills a FullLayout with a PresentationStartSlide, loads its background image as a resource on
 * Android and as a file path elsewhere, and copies the portfolio name and subtitle from a
 * SalesPageViewModel binding context into the slide. PresentationStartSlide stacks the image at
 * the top, taking whatever height the text leaves, then a red line, the title and an optional
 * subtitle. PresentationEndSlide holds a logo source and always claims the whole size offered;
 * PresentationEndSlideView sets the sales background and shows it.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Pages;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using System;
using System.IO;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Sales
{
    public class PresentationEndSlide : TileButtonBase2
    {
        private readonly ImageProxy _dravevioLogo;
        protected override bool IsDrawable => true;

        public PresentationEndSlide()
        {
            _dravevioLogo = SvgImageProvider.LogoBiggerImageSource;
        }

        /// <summary>
        /// No children are placed here; the slide reports exactly the space it is given, for
        /// example 800×600 gives 800×600.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            return new Size(width, height);
        }
    }

    public class PresentationEndSlideView : BindableContextBaseCustom<ViewModelBase>
    {
        protected override void Prefill()
        {
            BackgroundColor = Colors.ColorSalesModeBackground();
            Content = new PresentationEndSlide
            {
            };
        }
    }

    public class PresentationStartSlide : TileButtonBase2
    {
        private readonly FocalImageButton _image;
        private readonly BoxView _redLine;
        private readonly ExtendedLabel _subtitle;

        /// <summary>
        /// Image-related properties pass straight through to the inner FocalImageButton.
        /// </summary>
        public string ImagePath
        {
            get { return _image.ImagePath; }
            set { _image.ImagePath = value; }
        }

        public string ImageResource
        {
            get { return _image.ImageResource; }
            set { _image.ImageResource = value; }
        }

        public Point FocalPoint
        {
            get => _image.FocalPoint;
            set => _image.FocalPoint = value;
        }

        public string Subtitle
        {
            get { return _subtitle.Text; }
            set { _subtitle.Text = value; }
        }

        public PresentationStartSlide()
        {
            // After ClearAllViews the slide adds its own children in this order: line, image,
            // title, subtitle.
            ClearAllViews();

            _redLine = new BoxView
            {
                BackgroundColor = Colors.Red,
            };
            Children.Add(_redLine);

            _image = new FocalImageButton
            {
                ScalingMode = ScalingModeKind.Fill,
                AutomationId = "Image_PresentationStartSlide",
            };

            Children.Add(_image);

            Children.Add(TitleLabel);

            BackgroundColor = Colors.ColorSalesModeBackground();

            TextColor = Colors.BlackTextColor();
            TitleLabel.FontStyle = FontStyleProvider.FSPresentationTitle;

            _subtitle = new ExtendedLabel
            {
                TextColor = Colors.BlackTextColor(),
                FontStyle = FontStyleProvider.FSPresentationSubTitle,
                HorizontalTextAlignment = TextAlignment.Start,
                AutomationId = "Label_PresentationStartSlide"
            };
            Children.Add(_subtitle);
        }

        protected override bool IsDrawable => false;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            try
            {
                // A finite size is required because the image height is the remainder of `height`;
                // an unbounded measure throws here.
                if (double.IsPositiveInfinity(width) || double.IsPositiveInfinity(height))
                    throw new Exception("width or height is infinity");

                var endHeight = 0.0;
                // The text column starts at ContentMargin plus half a StandardSpace, and text
                // width is further reduced by ButtonSize.
                var leftOffset = (AppConstants.ContentMargin + AppConstants.StandardSpace / 2);

                var titleSize = TitleLabel.MeasureText(width - AppConstants.ButtonSize - leftOffset, double.PositiveInfinity);
                var subtitleSize = _subtitle.MeasureText(width - AppConstants.ButtonSize - leftOffset, double.PositiveInfinity);

                // A blank subtitle takes no space, and it is also not laid out further down.
                var subtitleHeight = string.IsNullOrWhiteSpace(_subtitle.Text) ? 0 : subtitleSize.Height + 2 * AppConstants.StandardSpace;
                float LineSpacings = AppConstants.StandardSpace + AppConstants.StandardSpace;
                var contentHeight = titleSize.Height + 2 * (AppConstants.ContentMargin) + subtitleHeight + LineSpacings;
                // Example: height 600, title 40, ContentMargin 16, subtitle 20, StandardSpace 8
                // gives subtitleHeight 36, spacings 16 and content 40+32+36+16=124, so the image
                // is 476 high.
                var imageHeight = height - contentHeight;

                _image.Layout(GetBounds(0, 0, width, imageHeight));
                // The red line starts one ContentMargin below the image and is 8 StandardSpaces
                // wide and half a StandardSpace tall.
                endHeight = imageHeight + AppConstants.ContentMargin;

                //line
                _redLine.Layout(GetBounds(
                    leftOffset,
                    endHeight,
                    AppConstants.StandardSpace * 8,
                    AppConstants.StandardSpace / 2));
                // The title starts one StandardSpace below the line's top edge.
                endHeight += AppConstants.StandardSpace;

                //title
                TitleLabel.Layout(GetBounds(leftOffset, endHeight, titleSize.Width, titleSize.Height));
                endHeight += titleSize.Height;

                //subtitle
                if (!string.IsNullOrWhiteSpace(_subtitle.Text))
                {
                    endHeight += AppConstants.StandardSpace;
                    _subtitle.Layout(GetBounds(leftOffset, endHeight, subtitleSize.Width, subtitleSize.Height));
                }

                // The whole offered size is reported regardless of how much the content uses.
                return new Size(width, height);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    public class PresentationStartSlideView : BindableContextBaseCustom<ViewModelBase>
    {
        private SalesPageViewModel _context;

        private PresentationStartSlide _startSlide;

        protected override void Prefill()
        {
            FullLayout content = new FullLayout();
            Content = content;

            BackgroundColor = Colors.ColorSalesModeBackground();

            content.BackgroundColor = Colors.ColorSalesModeBackground();

            // The focal point is fixed for this background image and is passed on to the
            // FocalImageButton.
            _startSlide = new PresentationStartSlide
            {
                FocalPoint = new Point(-0.65, -0.19),
            };

            // On Android the image is named as a resource; on other platforms it is a file path
            // under Assets.
            var mode = Device.RuntimePlatform == Device.Android ? ImageResolver.LoadingMode.ImageResource : ImageResolver.LoadingMode.ImagePath;
            switch (mode)
            {
                case ImageResolver.LoadingMode.ImagePath:
                    _startSlide.ImagePath = System.IO.Path.Combine("Assets", "start_bg.jpg");
                    break;

                case ImageResolver.LoadingMode.ImageResource:
                    _startSlide.ImageResource = "start_bg.jpg";
                    break;

                default:
                    break;
            }

            content.Children.Add(_startSlide);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Only a SalesPageViewModel updates the slide; any other context leaves the previous
            // title and subtitle in place.
            _context = this.BindingContext as SalesPageViewModel;
            if (_context == null)
                return;

            _startSlide.Text = _context.PortfolioName;
            _startSlide.Subtitle = _context.PortfolioSubtitle;
        }
    }
}
