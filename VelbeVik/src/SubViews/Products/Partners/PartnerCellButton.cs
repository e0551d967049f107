/*
 * Renders one partner row in a list: a square image or placeholder icon on the left, the partner's
 * name and address through the base cell, and an expand button on the right that shows a details
 * panel with email, phone and description. OnBindingContextChanged copies data and commands from a
 * PartnerViewItem into the cell and its PartnerDetailExpansion, then re-applies the item's stored
 * expanded state. The expanded flag lives on the bound item, not on the cell, so a cell that is
 * handed a new item shows that item's state. Toggling changes the panel's visibility, forces a
 * relayout and asks a parent PartnersSection to resize, so the new row height reaches the list.
 */
using VelbeVik.Controls.AZView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.Partners
{
    /// <summary>
    /// Row cell that adds an image, an expand toggle and a collapsible details panel to the base
    /// title and subtitle layout.
    /// </summary>
    public class PartnerCellButton : AZViewCellButton
    {
        private readonly PartnerDetailExpansion _details;
        private readonly IconButton _expandButton;
        private readonly Image _image;

        /// <summary>
        /// Drawn in Draw over the image area only when the bound item supplies no image source.
        /// </summary>
        private readonly ImageProxy _placeholderIcon = SvgImageProvider.LojaStoreCartButtonIconSource;

        public PartnerCellButton()
        {
            TitleLabel.Ellipsis = EllipsisMode.SingleLineEllipsis;
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            TitleLabel.TextDecorations = TextDecorations.Underline;
            // Tapping the underlined title runs the item's URL command, while tapping the rest of
            // the cell runs Command, which is the map command.
            TitleLabel.GestureRecognizers.Add(new TapGestureRecognizer {Command = new DelegateCommand(TitleTapAction)});

            _details = new PartnerDetailExpansion();
            Children.Add(_details);

            _image = new Image {Aspect = Aspect.AspectFit};
            Children.Add(_image);

            _expandButton = new IconButton
            {
                Icon = SvgImageProvider.ExpandDownIconRed,
                Command = new DelegateCommand(() =>
                {
                    ToggleExpand();
                })
            };
            Children.Add(_expandButton);
            // Zero margin makes the headline drawn in Draw span the full surface width.
            SeparatorMargin = 0;
        }

        private bool _showHeadLine;

        /// <summary>
        /// Controls whether Draw adds a border-colored line along the top edge; Invalidate runs
        /// only on a real change, so setting the same value does not repaint.
        /// </summary>
        public bool ShowHeadLine
        {
            get => _showHeadLine;
            set
            {
                if (_showHeadLine != value)
                {
                    _showHeadLine = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Does nothing until a binding context has supplied the command.
        /// </summary>
        private void TitleTapAction()
        {
            _openUrlCommand?.Execute(null);
        }

        private DelegateCommand _openUrlCommand;

        /// <summary>
        /// Set on every binding change and read in Draw to decide whether the placeholder icon
        /// replaces the empty image.
        /// </summary>
        private bool _showPlaceholderIcon;

        /// <summary>
        /// Any context that is not a PartnerViewItem, including null, leaves the previous item's
        /// data and commands in place.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            var bindingContext = BindingContext as PartnerViewItem;

            if (bindingContext == null)
                return;

            Text = bindingContext.Item.Name;
            // Address is joined as "zip city, street"; for example "1000", "Town" and "Main 1"
            // give "1000 Town, Main 1".
            SubText = bindingContext.Item.ZipCode + " " + bindingContext.Item.City + ", " +
                      bindingContext.Item.Street;
            Command = bindingContext.ShowMapCommand;
            var imageSource = bindingContext.GetImageSource();
            _showPlaceholderIcon = imageSource == null;
            _image.Source = imageSource;
            // Passing false re-applies the item's saved IsExpanded without flipping it, so a
            // reused cell does not keep the previous item's expanded panel.
            ToggleExpand(false);
            _openUrlCommand = bindingContext.OpenUrlCommand;
            _details.CallDelegateCommand = bindingContext.CallDelegateCommand;
            _details.SendEmailDelegateCommand = bindingContext.SendEmailDelegateCommand;
            _details.Email = bindingContext.Item.Email;
            _details.Phone = bindingContext.Item.Phone;
            _details.Details = RemoveRedundantNewLinesAndSpaces(bindingContext.Item.Description);
        }

        /// <summary>
        /// Turns each newline into a space and then collapses runs of spaces into one, so "a\n\n
        /// b" becomes "a    b" and then "a b"; null passes through as null.
        /// </summary>
        private static string RemoveRedundantNewLinesAndSpaces(string s)
        {
            if (s == null)
                return null;

            var regex = new System.Text.RegularExpressions.Regex("[\\ ]+");
            return regex.Replace(s.Replace("\n", " "), " ");
        }

        /// <summary>
        /// With the default true this flips the item's IsExpanded and applies it; with false it
        /// only applies the stored value. Without a PartnerViewItem context nothing changes.
        /// </summary>
        private void ToggleExpand(bool overrideState = true)
        {
            var bindingContext = BindingContext as PartnerViewItem;

            if (bindingContext != null)

            {
                if (overrideState)
                    bindingContext.IsExpanded = !bindingContext.IsExpanded;

                // Expand and Collapse differ only in icon and visibility; both then relayout and
                // resize.
                if (!bindingContext.IsExpanded)
                    Collapse();
                else
                    Expand();
            }
        }

        /// <summary>
        /// Shows the details panel and swaps the icon to point up. The order matters: MakeDirty and
        /// ForceLayout recompute this cell's height before the parent section is told to resize.
        /// </summary>
        private void Expand()
        {
            _expandButton.Icon = SvgImageProvider.ExpandUpIconRed;
            _details.IsVisible = true;
            MakeDirty();
            ForceLayout();
            (Parent as PartnersSection)?.Resize();
        }

        /// <summary>
        /// Mirror of Expand: hides the panel, restores the down icon, relayouts and lets a parent
        /// PartnersSection shrink.
        /// </summary>
        private void Collapse()
        {
            _expandButton.Icon = SvgImageProvider.ExpandDownIconRed;
            _details.IsVisible = false;
            MakeDirty();
            ForceLayout();
            (Parent as PartnersSection)?.Resize();
        }

        /// <summary>
        /// Lays out three columns (image, base text content, expand icon) and stacks the details
        /// panel below the tallest of image or text when visible; the returned height is what
        /// Expand and Collapse feed to the parent resize.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            SKSize iconSize = _expandButton.Icon.ImageSize;
            var imageSize = new Size(AppConstants.ButtonSize, AppConstants.ButtonSize);
            // For example, with a button size of 40 and a standard space of 8 this is 40 - 24 =
            // 16.
            IconLeftMargin = (int) (imageSize.Width - 3 * AppConstants.StandardSpace);
            // The base content gets the width left after the icon, the image and two spaces, so
            // title and subtitle never run under the image or the expand button.
            var sizeContent = base.OnGoodLayout(width - iconSize.Width - imageSize.Width - 2 * AppConstants.StandardSpace, height, shouldLayout, measureConstraint);
            // The row is at least the image height plus a space above and below, even when the
            // text is shorter.
            double currentY = System.Math.Max(sizeContent.Height, imageSize.Height + 2 * AppConstants.StandardSpace);

            if (shouldLayout)
            {
                // Centers the image vertically when the text is taller than it, and otherwise
                // places it one space from the top, matching the minimum height set above.
                var imageY = imageSize.Height < sizeContent.Height
                    ? (sizeContent.Height - imageSize.Height) / 2
                    : AppConstants.StandardSpace;
                _image.Layout(GetBounds(0, imageY, imageSize.Width, imageSize.Height));
            }

            if (_details.IsVisible)
            {
                // Measured with unbounded height and width as the constraint, so long descriptions
                // wrap and grow the row instead of being clipped.
                Size sizeDetail = _details.GoodMeasure(width - imageSize.Width - AppConstants.StandardSpace*3, System.Double.PositiveInfinity, MeasureConstraint.Width);
                if (shouldLayout)
                    _details.Layout(GetBounds(imageSize.Width + AppConstants.StandardSpace, currentY,
                        width - imageSize.Width - AppConstants.StandardSpace * 3,
                        sizeDetail.Height));
                currentY += sizeDetail.Height;
            }
            else if (shouldLayout)
            {
                // A hidden panel still gets zero-height bounds so it keeps no stale area from an
                // earlier expanded layout.
                _details.Layout(GetBounds(imageSize.Width + AppConstants.StandardSpace, 0,
                        width - imageSize.Width - AppConstants.StandardSpace * 3,
                        0));
            }

            // The icon is centered on the text content height only, so it stays beside the title
            // when the details panel is open.
            if (shouldLayout) _expandButton.Layout(GetBounds(width - iconSize.Width - 2 * AppConstants.StandardSpace,
                (sizeContent.Height - iconSize.Height) / 2, iconSize.Width, iconSize.Height));
            // Width is always the given width; height includes the details panel only when it is
            // visible.
            return new Size(width, currentY);
        }

        /// <summary>
        /// The base draws first so the placeholder icon and headline are painted on top of the cell
        /// background and text.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);
            if (_showPlaceholderIcon)
            {
                // Centers the icon horizontally within the image width from x 0, and vertically
                // within the image's laid-out box using its Y.
                _placeholderIcon?.DrawIcon(e.Surface.Canvas, true,
                    translationPoint: new SKPoint(((float) _image.Width - _placeholderIcon.ImageSize.Width) / 2,
                        ((float) _image.Y + ((float) _image.Height - _placeholderIcon.ImageSize.Height) / 2)));
            }

            if (ShowHeadLine)
            {
                var paint = Colors.BorderColor().ToSKColor().ToPaint();

                // The line sits at a y equal to the stroke width, just inside the top edge, inset
                // by the scaled SeparatorMargin at both ends.
                e.Surface.Canvas.DrawLine(
                    new SKPoint(ScaleDimension(SeparatorMargin), paint.StrokeWidth),
                    new SKPoint(e.Info.Width - ScaleDimension(SeparatorMargin), paint.StrokeWidth), paint);
            }
        }
    }

    /// <summary>
    /// Non-drawing container for the expanded part of a partner row: three label/value rows for
    /// email, phone and description, with the values and commands pushed in by PartnerCellButton.
    /// </summary>
    public class PartnerDetailExpansion : TileButtonBase2
    {
        private readonly ExtendedLabel _email;
        private readonly ExtendedLabel _emailLabel;
        private readonly ExtendedLabel _phone;
        private readonly ExtendedLabel _phoneLabel;
        private readonly ExtendedLabel _detailsLabel;
        private readonly ExtendedLabel _details;

        /// <summary>
        /// Each caption is localized once at construction; email and phone use the URL color and
        /// get tap handlers because they act as links.
        /// </summary>
        public PartnerDetailExpansion()
        {
            _emailLabel = new ExtendedLabel {Text = VelbeVik.Services.Language.LanguageExtensions.Localize("PartnerList_Email"), FontStyle = FontStyleProvider.FSStandard};
            Children.Add(_emailLabel);
            _email = new ExtendedLabel {FontStyle = FontStyleProvider.FSStandard, TextColor = Colors.UrlColor()};
            _email.GestureRecognizers.Add(new TapGestureRecognizer{Command = new DelegateCommand(SendEmailAction)});
            Children.Add(_email);
            _phoneLabel = new ExtendedLabel {Text = VelbeVik.Services.Language.LanguageExtensions.Localize("PartnerList_Phone"), FontStyle = FontStyleProvider.FSStandard};
            Children.Add(_phoneLabel);
            _phone = new ExtendedLabel {FontStyle = FontStyleProvider.FSStandard, TextColor = Colors.UrlColor()};
            _phone.GestureRecognizers.Add(new TapGestureRecognizer{Command = new DelegateCommand(CallAction)});
            Children.Add(_phone);
            _detailsLabel = new ExtendedLabel {Text = VelbeVik.Services.Language.LanguageExtensions.Localize("PartnerList_Details"), FontStyle = FontStyleProvider.FSStandard};
            Children.Add(_detailsLabel);
            _details = new ExtendedLabel {FontStyle = FontStyleProvider.FSStandard};
            Children.Add(_details);
        }

        /// <summary>
        /// The commands are set from the bound item, so a tap before binding does nothing.
        /// </summary>
        private void SendEmailAction()
        {
            SendEmailDelegateCommand?.Execute(null);
        }

        private void CallAction()
        {
            CallDelegateCommand?.Execute(null);
        }

        /// <summary>
        /// Returning false means only the child labels paint, with no background of its own.
        /// </summary>
        protected override bool IsDrawable => false;

        public DelegateCommand CallDelegateCommand { get; set; }

        public DelegateCommand SendEmailDelegateCommand { get; set; }

        public string Email
        {
            get => _email.Text;
            set => _email.Text = value;
        }

        public string Phone
        {
            get => _phone.Text;
            set => _phone.Text = value;
        }

        public string Details
        {
            get => _details.Text;
            set => _details.Text = value;
        }

        /// <summary>
        /// Lays out three rows, each with a caption in a left column about one third wide and the
        /// value in the right column; each row is as tall as its taller label plus one space.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // For example, with width 300 and a standard space of 8: leftWidth = 92, rightWidth =
            // 208 and the value column starts at x 100.
            var leftWidth = width/3 - AppConstants.StandardSpace;
            var rightWidth = width - leftWidth;            
            var rightLeft = leftWidth + AppConstants.StandardSpace;
            double currentY = 0;

            var labelSize = _emailLabel.MeasureText(leftWidth,double.PositiveInfinity);
            var emailSize = _email.MeasureText(rightWidth, double.PositiveInfinity);
            if (shouldLayout)
            {
                _emailLabel.Layout(GetBounds(0, currentY, leftWidth, labelSize.Height));
                _email.Layout(GetBounds(rightLeft, currentY, rightWidth, emailSize.Height));
            }

            // Taking the max keeps a wrapped value and its caption from overlapping the next row.
            currentY += System.Math.Max(labelSize.Height, emailSize.Height) + AppConstants.StandardSpace;

            labelSize = _phoneLabel.MeasureText(leftWidth, double.PositiveInfinity);
            var phoneSize = _phone.MeasureText(rightWidth, double.PositiveInfinity);
            if (shouldLayout)
            {
                _phoneLabel.Layout(GetBounds(0, currentY, leftWidth, labelSize.Height));
                _phone.Layout(GetBounds(rightLeft, currentY, rightWidth, phoneSize.Height));
            }

            currentY += System.Math.Max(labelSize.Height, phoneSize.Height) + AppConstants.StandardSpace;

            labelSize = _detailsLabel.MeasureText(leftWidth, double.PositiveInfinity);
            var detailsSize = _details.MeasureText(rightWidth, double.PositiveInfinity);
            if (shouldLayout)
            {
                _detailsLabel.Layout(GetBounds(0, currentY, leftWidth, labelSize.Height));
                _details.Layout(GetBounds(rightLeft, currentY, rightWidth, detailsSize.Height));
            }

            currentY += System.Math.Max(labelSize.Height, detailsSize.Height) + AppConstants.StandardSpace;
            // The height includes a trailing space after the last row; PartnerCellButton adds this
            // to its own height.
            return new Size(width, currentY);
        }
    }
}
