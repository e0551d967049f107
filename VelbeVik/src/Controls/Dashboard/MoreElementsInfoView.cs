/*
 * Info banner with an info icon on the left and a text label beside it, used inside the favourites
 * tile. It stays passive until SetCommand gives one command to the icon, the label and the tile
 * itself. After that, Draw paints a pressed, hovered or plain fill. When UserLogged is set, Draw
 * also adds a bottom border line, and Label and Kind forward their values to the inner label.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class MoreElementsInfoView : TileButton2
    {
        private const double StandardMargin = 2;

        private readonly IconButton _icon;

        private readonly HoveredLabel _infoLabel;

        private bool _isClickable;

        private string _label;

        public MoreElementsInfoView()
        {
            BackgroundColor = System.Drawing.Color.Transparent;
            ClearAllViews();
            _icon = new IconButton
            {
                Icon = SvgImageProvider.InfoIconSource24
            };

            Children.Add(_icon);
            // The label is created while Label is still null; later Label assignments reach it
            // through the setter.
            _infoLabel = new HoveredLabel(Label, FontStyleProvider.FSStandard);
            Children.Add(_infoLabel);
        }

        public bool UserLogged { get; set; }

        public string Label
        {
            get => _label;
            set
            {
                _label = value;
                if (_infoLabel != null)
                {
                    _infoLabel.Label = _label;
                }
            }
        }

        /// <summary>
        /// Declared with new, so only calls through this type also restyle the label; setting Kind
        /// through a base-class reference skips it.
        /// </summary>
        public new TileButtonStyle Kind
        {
            get => base.Kind;
            set
            {
                base.Kind = value;
                _infoLabel.Kind = value;
            }
        }

        public void SetCommand(DelegateCommand command)
        {
            // Marks the view as clickable, which turns on the fill drawn in Draw.
            _isClickable = true;
            _icon.Command = command;
            _infoLabel.Command = command;
            Command = command;
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // One layout unit in pixels, used to inset the line and the fill from the edges.
            var space = ScaleDimension(1);

            if (UserLogged)
            {
                e.Surface.Canvas.DrawLine(
                    e.Info.Rect.Left + space,
                    e.Info.Rect.Bottom - space,
                    e.Info.Rect.Right - space,
                    e.Info.Rect.Bottom - space, Colors.BorderColor().ToSKColor().ToPaint());
            }

            if (_isClickable)
            {
                e.Surface.Canvas.DrawRect(
                    e.Info.Rect.Left + space,
                    e.Info.Rect.Top + space,
                    e.Info.Rect.Width - (space * 2),
                    e.Info.Height - (space * 2),
                    IsPressed
                        ? Colors.SimplePressedColor().ToSKColor().ToPaint()
                        : IsHovered
                            ? Colors.SimpleHoverColor().ToSKColor().ToPaint()
                            : Colors.BackgroundColor().ToSKColor().ToPaint());
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double top = 2.5 * AppConstants.StandardSpace;
            double left = 2 * AppConstants.StandardSpace;

            // The label starts after the icon with 2 StandardSpace on each side of the icon, and
            // keeps 2 units clear on the right.
            left += _icon.Icon.ImageSize.Width + 2 * AppConstants.StandardSpace;
            var fullWidth = width - left - 2.0;

            var infoLabelSize = _infoLabel.Measure(fullWidth, height).Request;

            // With a finite height the label is vertically centred, so height 60 and label height
            // 20 give top 20; unbounded measuring keeps 2.5 StandardSpace instead.
            if (!double.IsPositiveInfinity(height))
            {
                top = (height - infoLabelSize.Height) / 2;
            }

            _infoLabel.Layout(GetBounds(left, top, infoLabelSize.Width, infoLabelSize.Height));

            // The returned height adds the taller of the icon and the laid-out label, plus 2.5
            // StandardSpace below; _infoLabel.Height reflects the Layout call just above.
            top += Math.Max(_icon.Icon.ImageSize.Height, _infoLabel.Height) + 2.5 * AppConstants.StandardSpace;
            // The icon is centred on the label's centre line and sized square from its image
            // width.
            _icon.Layout(GetBounds(2 * AppConstants.StandardSpace,
                _infoLabel.Bounds.Center.Y -
                (_icon.Icon.ImageSize.Height / 2),
                _icon.Icon.ImageSize.Width,
                _icon.Icon.ImageSize.Width));
            return new Size(width, top);
        }
    }
}
