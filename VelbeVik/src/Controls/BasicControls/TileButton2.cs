/*
 * Draws a tappable button on a SkiaSharp surface, with a centred title label, an optional icon to
 * the label's right and a background picked by Kind, and forwards taps to an attached command. A
 * tap gesture raises Clicked and then runs Command if the control is enabled and the command
 * accepts CommandParameter. Setting Command or CommandParameter, or a CanExecuteChanged notice,
 * re-runs UpdateEnabledState, which sets IsCommandEnabled, recolours the title and notifies
 * subclasses through EnabledChanged. OnGoodLayout sizes the button from the measured title and
 * places the label, and Draw then paints the style's background and the icon beside the label's
 * laid-out bounds.
 */
using System;
using System.Windows.Input;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class TileButton2 : TileButtonBase2
    {
        /// <summary>
        /// Visual styles. Only Gray, WireFrame, Engage and ReturnToSalesMode change the title
        /// colour when set, and None also changes the layout margins and default height.
        /// </summary>
        public enum TileButtonStyle
        {
            None,
            WireFrame,
            Gray,
            Engage,
            ReturnToSalesMode,
            SimpleHover,
            NoHoverBackground,
            Secondary,
            Tertiary
        }

        private DelegateCommand _command;
        private object _commandParameter;
        private ImageProxy _icon;
        private TileButtonStyle _kind;
        /// <summary>
        /// Color.Default here means no explicit colour, so the DisabledTextColor getter falls back
        /// to the style-dependent disabled colour.
        /// </summary>
        private Color _disabledTextColor;
        protected ICommand TapCommand;
        /// <summary>
        /// Recomputed on every OnGoodLayout call from Kind, so any value set elsewhere is
        /// overwritten at the next layout.
        /// </summary>
        protected double TextHorizontalMargin;

        public TileButton2()
        {
            _disabledTextColor = Color.Default;

            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            // _kind already starts as None, so the Kind setter returns at its equality check here,
            // and neither the text colour nor the drawing is touched.
            Kind = TileButtonStyle.None;

            TapCommand = new DelegateCommand(delegate ()
            {
                // Clicked is raised on every tap, even when the control or the command is
                // disabled; only the Command call below is gated.
                Clicked?.Invoke(this, EventArgs.Empty);
                if (Command != null && IsEnabled && Command.CanExecute(CommandParameter))
                    Command.Execute(CommandParameter);
            });

            GestureRecognizers.Add(new TapGestureRecognizer { Command = TapCommand });
        }

        protected override bool IsDrawable => true;

        public Color DisabledTextColor
        {
            get
            {
                // An unset colour resolves each time it is read, so it follows later Kind changes:
                // white for Engage, the disabled button text colour for other styles.
                if (_disabledTextColor == Color.Default)
                    return GetDisabledColor();
                return _disabledTextColor;
            }
            set
            {
                _disabledTextColor = value;
                UpdateTitleTextColor();
            }
        }

        public override Color TextColor
        {
            get { return base.TextColor; }
            set
            {
                // Text colour writes are ignored while Kind is None, so Kind must be set before
                // TextColor for the value to stick.
                if (Kind != TileButtonStyle.None)
                    base.TextColor = value;
            }
        }

        /// <summary>
        /// Written only by UpdateEnabledState; it is false whenever no command is attached.
        /// </summary>
        protected bool IsCommandEnabled { get; private set; }

        public DelegateCommand Command
        {
            get { return _command; }
            set
            {
                // The enabled state is computed against the incoming command before the handlers
                // are swapped, so the title colour matches the new command right away.
                UpdateEnabledState(value, CommandParameter);
                // Unhooking the old command stops its CanExecuteChanged notices from driving this
                // button's state after it has been replaced.
                if (_command != null)
                    _command.CanExecuteChanged -= OnCommandCanExecuteChanged;
                _command = value;
                if (_command != null)
                    _command.CanExecuteChanged += OnCommandCanExecuteChanged;
            }
        }

        /// <summary>
        /// This hides the base property rather than overriding it, so only writes made through a
        /// TileButton2-typed reference skip equal values and trigger a redraw.
        /// </summary>
        public new Color BackgroundColor
        {
            get { return base.BackgroundColor; }
            set
            {
                if (value == base.BackgroundColor) return;
                base.BackgroundColor = value;
                Invalidate();
            }
        }

        public Color HoverColor { get; set; }

        public EllipsisMode Ellipsis
        {
            get { return TitleLabel.Ellipsis; }
            set { TitleLabel.Ellipsis = value; }
        }

        public new Func<FontStyle> FontStyle
        {
            get { return TitleLabel.FontStyle; }
            set { TitleLabel.FontStyle = value; }
        }

        public TextAlignment VerticalTextAlignment
        {
            get { return TitleLabel.VerticalTextAlignment; }
            set { TitleLabel.VerticalTextAlignment = value; }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return TitleLabel.HorizontalTextAlignment; }
            set { TitleLabel.HorizontalTextAlignment = value; }
        }

        public TileButtonStyle Kind
        {
            get { return _kind; }
            set
            {
                if (value == _kind) return;
                _kind = value;
                // Styles not listed keep whatever text colour they already had; the redraw still
                // happens for every change.
                switch (_kind)
                {
                    case TileButtonStyle.Gray:
                        base.TextColor = Colors.BlackTextColor();
                        break;
                    case TileButtonStyle.WireFrame:
                        base.TextColor = Colors.BaseTextColor();
                        break;
                    case TileButtonStyle.Engage:
                        base.TextColor = Colors.WhiteTextColor();
                        break;
                    case TileButtonStyle.ReturnToSalesMode:
                        base.TextColor = Colors.BaseTextColor();
                        break;
                }
                Invalidate();
            }
        }

        public object CommandParameter
        {
            get { return _commandParameter; }
            set
            {
                _commandParameter = value;
                // CanExecute may depend on the parameter, so the enabled state is re-evaluated on
                // every assignment, even when Command is null.
                UpdateEnabledState(Command, _commandParameter);
            }
        }

        public ImageProxy Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                // Icon width feeds the measurements in OnGoodLayout, so MakeDirty is called as
                // well as the repaint request.
                MakeDirty();
                Invalidate();
            }
        }

        private void UpdateTitleTextColor()
        {
            // Enabled buttons use TextColor; disabled ones use the explicit or style-derived
            // disabled colour.
            if (IsCommandEnabled)
                TitleLabel.TextColor = TextColor;
            else
                TitleLabel.TextColor = DisabledTextColor != Color.Default ? DisabledTextColor : GetDisabledColor();
        }

        private Color GetDisabledColor()
        {
            return Kind == TileButtonStyle.Engage ? Colors.WhiteTextColor() : Colors.ColorDisabledButtonText();
        }

        /// <summary>
        /// Hook for subclasses, called at the end of every UpdateEnabledState pass with the
        /// resulting IsCommandEnabled value.
        /// </summary>
        protected virtual void EnabledChanged(bool enabledState)
        {
        }

        private void UpdateEnabledState(ICommand cmd, object par)
        {
            // With no command the title colour is left as it was and MakeDirty is not called; only
            // the flag and the EnabledChanged hook are updated.
            if (cmd == null)
            {
                IsCommandEnabled = false;
            }
            else if (cmd.CanExecute(par))
            {
                TitleLabel.TextColor = TextColor;
                IsCommandEnabled = true;
                MakeDirty();
            }
            else
            {
                TitleLabel.TextColor = DisabledTextColor;
                IsCommandEnabled = false;
                MakeDirty();
            }
            EnabledChanged(IsCommandEnabled);
        }

        /// <summary>
        /// Public so it can be attached as a CanExecuteChanged handler; it re-checks the current
        /// command with the current parameter.
        /// </summary>
        public void OnCommandCanExecuteChanged(object sender, EventArgs e)
        {
            UpdateEnabledState(Command, CommandParameter);
        }

        /// <summary>
        /// Returns the button size for the given constraint and, when shouldLayout is true, places
        /// TitleLabel inside it. With no title text the label size stays zero, so the size comes
        /// only from the margins, the icon width and defaultHeight.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var result = new Size();
            var lblDesiredSize = Size.Zero;
            var iconWidth = 0d;
            if (Icon != null)
                iconWidth = Icon.ImageSize.Width;
            // Unstyled buttons get one StandardSpace on each side of the text, while every other
            // style gets four times that to leave room for the rounded pill ends.
            TextHorizontalMargin = _kind == TileButtonStyle.None ? AppConstants.StandardSpace : AppConstants.StandardSpace * 4;
            var defaultHeight = _kind == TileButtonStyle.None ? AppConstants.ButtonSize : AppConstants.PushButtonHeight;

            if (!string.IsNullOrEmpty(TitleLabel.Text))
            {
                switch (measureConstraint)
                {
                    case MeasureConstraint.Width:
                    case MeasureConstraint.WidthUpTo:
                        // The label's available width leaves out both margins and the icon; the
                        // default case below subtracts only the margins.
                        lblDesiredSize = TitleLabel.MeasureText(width - 2 * TextHorizontalMargin - iconWidth, double.PositiveInfinity);
                        break;
                    case MeasureConstraint.Height:
                    case MeasureConstraint.HeightUpTo:
                        lblDesiredSize = TitleLabel.MeasureText(double.PositiveInfinity, height);
                        break;
                    default:
                        lblDesiredSize = TitleLabel.MeasureText(width - 2 * TextHorizontalMargin, height);
                        break;
                }
                switch (measureConstraint)
                {
                    case MeasureConstraint.WidthUpTo:
                        width = lblDesiredSize.Width + 2 * TextHorizontalMargin + iconWidth;
                        break;
                    case MeasureConstraint.HeightUpTo:
                        // The height is the text plus vertical padding, rounded to a multiple of
                        // ten but never below defaultHeight. For a label 23 high with padding of
                        // 16, 39/10 = 3.9 rounds to 4, giving 40. Math.Round rounds halves to
                        // even, so 35 becomes 40 but 45 also becomes 40.
                        height = Math.Max(Math.Round((lblDesiredSize.Height + AppConstants.StandardSpace * 2) / 10) * 10, defaultHeight);
                        break;
                    case MeasureConstraint.WidthAndHeightUpTo:
                        // Unlike WidthUpTo, this width leaves out the icon.
                        width = lblDesiredSize.Width + 2 * TextHorizontalMargin;
                        height = Math.Max(lblDesiredSize.Height + AppConstants.StandardSpace * 2, defaultHeight);
                        break;
                }
            }
            // A finite height means the caller fixed or bounded it, so the label is centred inside
            // the given box; otherwise the height is built from the text size.
            if (height < double.PositiveInfinity)
            {
                if (!string.IsNullOrEmpty(TitleLabel.Text))
                {
                    // Vertically centred with a one-unit downward nudge.
                    var yOffset = (height - lblDesiredSize.Height) / 2 + 1;

                    if (shouldLayout)
                    {
                        // With an icon, the centred label is shifted by 2 StandardSpace, leftwards
                        // in left-to-right layouts and rightwards in right-to-left ones.
                        var horizontalOffset = Icon != null ? 2 * AppConstants.StandardSpace : 0;
                        if (IsRightToLeft)
                        {
                            TitleLabel.Layout(GetBounds(width / 2 - lblDesiredSize.Width / 2 + horizontalOffset, yOffset,
                                                        lblDesiredSize.Width, lblDesiredSize.Height));
                        }
                        else
                        {
                            TitleLabel.Layout(GetBounds(width / 2 - lblDesiredSize.Width / 2 - horizontalOffset, yOffset,
                                                        lblDesiredSize.Width, lblDesiredSize.Height));
                        }
                    }
                }
                result = new Size(width, height);
            }
            else
            {
                // Padding of one StandardSpace above and below the text, with defaultHeight as the
                // minimum.
                var calculatedHeight = lblDesiredSize.Height + AppConstants.StandardSpace * 2;
                if (calculatedHeight < defaultHeight)
                    calculatedHeight = defaultHeight;
                result = new Size(lblDesiredSize.Width + 2 * TextHorizontalMargin + iconWidth, calculatedHeight);
                if (!string.IsNullOrEmpty(TitleLabel.Text))
                {
                    var yOffset = (calculatedHeight - lblDesiredSize.Height) / 2;
                    if (shouldLayout)
                        TitleLabel.Layout(GetBounds(TextHorizontalMargin, yOffset,
                                                    width - 2 * TextHorizontalMargin - iconWidth, lblDesiredSize.Height));
                }
            }
            return result;
        }

        /// <summary>
        /// Each repaint clears the whole surface, so every state must be fully redrawn. The first
        /// three styles are flat fills picked by pressed and hover state, and the remaining styles
        /// clear to BackgroundColor before any pill is drawn.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            if (_kind == TileButtonStyle.NoHoverBackground)
            {
                // This style fills with one fixed colour whatever the pressed or hover state.
                canvas.Clear(Colors.RedHoverButtonColor().ToSKColor());
            }
            else if (_kind == TileButtonStyle.ReturnToSalesMode)
            {
                canvas.Clear((IsPressed
                    ? Colors.RedHoverButtonColor()
                    : IsHovered
                    ? Colors.RedHoverDark
                    : Colors.Red).ToSKColor());
            }
            else if (_kind == TileButtonStyle.SimpleHover)
            {
                canvas.Clear((IsPressed
                    ? Colors.SimplePressedColor()
                    : IsHovered
                    ? Colors.SimpleHoverColor()
                    : BackgroundColor).ToSKColor());
            }
            else
            {
                canvas.Clear(BackgroundColor.ToSKColor());

                if (_kind != TileButtonStyle.None)
                {
                    var internalHeight = e.Info.Height - EmptyTileButton.ScaleDimension(2 * AppConstants.StandardSpace);
                    // The internalHeight terms cancel, so y is the vertical centre of the surface.
                    // It is also used as the horizontal inset of both line ends.
                    var y = e.Info.Rect.Top + (e.Info.Height - internalHeight + internalHeight) / 2;
                    // A round-capped stroke as thick as the surface reaches half its width past
                    // each end point, so insetting the ends by half the height yields a pill that
                    // spans the full rectangle.
                    var p1 = new SKPoint(e.Info.Rect.Left + y, y);
                    var p2 = new SKPoint(e.Info.Rect.Right - y, y);

                    switch (_kind)
                    {
                        case TileButtonStyle.WireFrame:
                            {
                                //Draw background
                                var paint = ((IsCommandEnabled)
                                    ? ((IsHovered)
                                        ? Colors.ControlsGrayColor()
                                        : Colors.GrayDark)
                                    : Colors.GrayDark).ToSKColor().ToPaint();

                                paint.Style = SKPaintStyle.Stroke;
                                paint.StrokeCap = SKStrokeCap.Round;
                                paint.StrokeWidth = e.Info.Height;
                                paint.IsAntialias = true;
                                canvas.DrawLine(p1, p2, paint);

                                //Draw foreground
                                paint = (IsPressed
                                        ? Colors.SimplePressedColor()
                                        : Colors.BackgroundColor()).ToSKColor().ToPaint();
                                paint.Style = SKPaintStyle.Stroke;
                                paint.StrokeCap = SKStrokeCap.Round;
                                // The inner stroke is four pixels thinner than the outer one,
                                // leaving a two-pixel ring of the outline colour around the fill.
                                paint.StrokeWidth = e.Info.Height - 4;
                                paint.IsAntialias = true;
                                canvas.DrawLine(p1, p2, paint);
                            }
                            break;

                        case TileButtonStyle.Gray:
                            {
                                // A single full-height pill in the border colour with no hover or
                                // pressed variants.
                                var paint = Colors.BorderColor().ToSKColor().ToPaint();
                                paint.Style = SKPaintStyle.Stroke;
                                paint.StrokeCap = SKStrokeCap.Round;
                                paint.StrokeWidth = e.Info.Height;
                                paint.IsAntialias = true;
                                canvas.DrawLine(p1, p2, paint);
                            }
                            break;

                        case TileButtonStyle.Engage:
                            {
                                var paint = (IsPressed
                                    ? Colors.RedHoverDark
                                    : IsHovered
                                        ? Colors.RedHoverButtonColor()
                                        : Colors.Red).ToSKColor().ToPaint();

                                paint.Style = SKPaintStyle.Stroke;
                                paint.StrokeCap = SKStrokeCap.Round;
                                paint.StrokeWidth = e.Info.Height;
                                paint.IsAntialias = true;
                                canvas.DrawLine(p1, p2, paint);

                                // When hovered, a slightly thinner dark pill covers the fill, so
                                // only a two-pixel ring of the outer colour shows at the edge.
                                if (IsHovered)
                                {
                                    // Hover/Press background
                                    paint = (IsPressed
                                        ? Colors.RedHoverDark
                                        : IsHovered
                                            ? Colors.RedHoverDark
                                            : Colors.Red).ToSKColor().ToPaint();

                                    paint.Style = SKPaintStyle.Stroke;
                                    paint.StrokeCap = SKStrokeCap.Round;
                                    paint.StrokeWidth = e.Info.Height - 4;
                                    paint.IsAntialias = true;
                                    canvas.DrawLine(p1, p2, paint);
                                }
                            }
                            break;
                    }
                }
            }

            // The icon is painted last so it sits on top of every background style.
            if (Icon != null)
                DrawIcon(canvas);
        }

        protected virtual void DrawIcon(SKCanvas canvas)
        {
            // The icon's left edge is one StandardSpace past the right edge of the laid-out title,
            // so it depends on OnGoodLayout having positioned TitleLabel first; its vertical
            // position centres the icon on the control's Height.
            var destRect =
                new SKPoint((float)(TitleLabel.Bounds.X + TitleLabel.Bounds.Width + AppConstants.StandardSpace),
                            (float)Height / 2 - Icon.ImageSize.Height / 2);
            Icon.DrawIcon(canvas, true, destRect);
        }

        /// <summary>
        /// Raised before the command runs on each tap, whatever the enabled state.
        /// </summary>
        public event EventHandler Clicked;
    }
}
