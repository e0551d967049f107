/*
 * Builds the top of an industry page: a full-width image 250 units tall, a title bar beneath it
 * and, when the bound view model has an extra web link, a button on the right that opens that
 * link. A binding change copies the title, subtitle and image path from the view model's
 * navigation element and rebuilds the button. The image setter and the size hook mark the tile
 * dirty so the custom layout pass runs again and places the children from top to bottom.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using System;
using Xamarin.Forms;
using static VelbeVik.Services.Language.LanguageExtensions;

namespace VelbeVik.SubViews.Industry
{
    public class IndustryHeader : TileButtonBase2
    {
        /// <summary>
        /// Title bar placed under the image; its width is narrowed by the link button so the two
        /// sit side by side.
        /// </summary>
        private readonly ProductTitleBar _titleBar;
        private readonly FocalImageButton _image;
        /// <summary>
        /// Recreated on every binding change that has a link; the previous instance is removed from
        /// Children first.
        /// </summary>
        private ProductHeaderButton _extraWebLinkButton;

        /// <summary>
        /// Last allocated width; zero means no allocation has happened yet, so the first one is not
        /// treated as a change.
        /// </summary>
        private double _previousWidth = 0;

        public IndustryHeader() : base()
        {
            BackgroundColor = Colors.BackgroundColor();

            _titleBar = new ProductTitleBar(true);
            _image = new FocalImageButton
            {
                ScalingMode = Controls.BasicControls.ScalingModeKind.Fill
            };
            
            Children.Add(_titleBar);
            Children.Add(_image);
        }

        protected override bool IsDrawable => false;

        public string ImageFileName
        {
            set
            {
                // Skips the focal-point lookup and the relayout when the same path is assigned
                // again, as happens when rebinding to an equal element.
                if (value != _image.ImagePath)
                {
                    Point focalPoint = AppConstants.GetFocalPoint(value);
                    _image.ImagePath = value;
                    _image.FocalPoint = focalPoint;
                    MakeDirty();
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other context leaves the header showing its previous content.
            if (!(BindingContext is BaseProductViewModel viewModel))
                return;

            NavigationElement element = viewModel.Element;
            // The all-products entry shows its parent's image and subtitle under a localized title
            // instead of its own.
            if (element.ContentItem.Type == DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.AllProducts)
            {
                element = element.Parent;
                _titleBar.Title = "All_Products_Title".Localize();
            }
            else
            {
                _titleBar.Title = element.Title;
            }
            ImageFileName = element.ImageLocalPath;
            
            _titleBar.Subtitle = element.SubTitle;

            SetButtons(viewModel);
        }

        private void SetButtons(BaseProductViewModel context)
        {
            if (_extraWebLinkButton != null)
            {
                Children.Remove(_extraWebLinkButton);
            }

            if (string.IsNullOrEmpty(context.ExtraWebLink) == false)
            {
                _extraWebLinkButton = new ProductHeaderButton
                {
                    AutomationId = "ActionArea_ExtraLink_" + context.ProductCid,
                    TranslationKey = "ActionArea_ExtraLink",
                    IconSource = Utilities.Image.SvgImageProvider.OpenInExternalBrowserButtonIconSource,
                    Command = context.OpenLinkCommand,
                    CommandParameter = context.ExtraWebLink
                };
                Children.Add(_extraWebLinkButton);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Only a width change of more than one unit after the first allocation forces a
            // relayout; height changes and sub-unit jitter are ignored.
            if (_previousWidth > 0 && Math.Abs(_previousWidth - width) > 1)
            {
                MakeDirty();
            }

            _previousWidth = width;
            
            base.OnSizeAllocated(width, height);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Large screens keep the title within the left two thirds; for example, width 900
            // gives 600 minus ContentMargin, rounded.
            double frameWidth = AppConstants.IsSmallScreen ? width : Math.Round(width * 2 / 3 - AppConstants.ContentMargin);
            // Text starts below the 250-unit image, plus ContentMargin on large screens or three
            // StandardSpace steps on small ones.
            double yPos = 250;
            if (!AppConstants.IsSmallScreen)
            {
                yPos += AppConstants.ContentMargin;
            }

            if (shouldLayout)
            {
                _image.Layout(new Rectangle(0, 0, width, 250));                
            }

            if (AppConstants.IsSmallScreen)
            {
                yPos += 3 * AppConstants.StandardSpace;
            }

            Size extraLinkButtonSize = Size.Zero;
            if (_extraWebLinkButton != null)
            {
                extraLinkButtonSize = _extraWebLinkButton.GoodMeasure(width, height, MeasureConstraint.WidthAndHeightUpTo);
                // Right-aligned at ContentMargin from the edge, level with the top of the title.
                _extraWebLinkButton.Layout(GetBounds(width - AppConstants.ContentMargin - extraLinkButtonSize.Width, yPos, extraLinkButtonSize.Width, extraLinkButtonSize.Height));
            }
            
            // The title width leaves room for the safe-area margins and the link button's width,
            // which is zero when there is no button.
            Size titleSize = _titleBar.Measure(frameWidth - SafeArea.HorizontalMargins - extraLinkButtonSize.Width, height).Request;
            if (shouldLayout)
            {
                _titleBar.Layout(GetBounds(SafeArea.Left, yPos, titleSize.Width, titleSize.Height));
            }
            
            yPos += titleSize.Height;

            // The height ends at the bottom of the title bar; the button does not add to it.
            return new Size(width, Math.Round(yPos));
        }
    }
}
