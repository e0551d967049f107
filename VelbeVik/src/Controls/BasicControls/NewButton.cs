/*
 * A tile button that the app draws itself with SkiaSharp, with its enabled look tied to a
 * DelegateCommand. Setting Command or CommandParameter re-checks CanExecute, and the
 * CanExecuteChanged subscription keeps the result current; the result sets IsCommandEnabled and
 * the title label's color. Layout measures the title under the given measure constraint, adds
 * fixed horizontal margins, enforces a minimum height and centers the label vertically. Draw
 * paints a shadowed rounded rectangle whose fill follows the selected, pressed and hovered states.
 */
using System;
using System.Windows.Input;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using VelbeVik.Controls.ControlsBase;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Label = Xamarin.Forms.Label;

namespace VelbeVik.Controls.BasicControls
{
    public class NewButton : TileButtonBase2
    {
        DelegateCommand _command;
        object _commandParameter;
        /// <summary>
        /// Color.Default marks "not set", so DisabledTextColor falls back to a color derived from
        /// the background and text colors.
        /// </summary>
        Color _disabledTextColor = Color.Default;
        protected ICommand TapCommand;
        protected double TextHorizontalMargin;
        protected override bool IsDrawable => true;

        public Color DisabledTextColor
        {
            get { return _disabledTextColor != Color.Default ? _disabledTextColor : GetDisabledColor(); }
            set
            {
                _disabledTextColor = value;
                UpdateTitleTextColor();
            }
        }

        public Color BackgroundFillColor { get; set; }

        protected bool IsCommandEnabled { get; private set; }

        public DelegateCommand Command
        {
            get { return _command; }
            set
            {
                // The enabled state is computed for the incoming command before the subscription
                // moves to it. A null command only clears IsCommandEnabled and leaves the label
                // color as it was.
                UpdateEnabledState(value, CommandParameter);
                if (_command != null)
                {
                    _command.CanExecuteChanged -= OnCommandCanExecuteChanged;
                }

                _command = value;
                if (_command != null)
                {
                    _command.CanExecuteChanged += OnCommandCanExecuteChanged;
                }
            }
        }
        
        /// <summary>
        /// Declared with new, so only assignments made through this type trigger Invalidate, and
        /// only when the value actually changes.
        /// </summary>
        public new Color BackgroundColor
        {
            get { return base.BackgroundColor; }
            set
            {
                if (value != base.BackgroundColor)
                {
                    base.BackgroundColor = value;
                    Invalidate();
                }
            }
        }
        
        /// <summary>
        /// Called on every Draw, so selection is read live rather than stored; the default lambda
        /// keeps the call from failing on null.
        /// </summary>
        public Func<bool> IsSelected { get; set; } = () => false;
        public EllipsisMode Ellipsis { get { return TitleLabel.Ellipsis; } set { TitleLabel.Ellipsis = value; } }
        public Func<FontStyle> FontStyle
        {
            get { return TitleLabel.FontStyle; }
            set { TitleLabel.FontStyle = value; }
        }

        public object CommandParameter
        {
            get { return _commandParameter; }
            set
            {
                _commandParameter = value;
                UpdateEnabledState(Command, _commandParameter);
            }
        }

        void UpdateTitleTextColor()
        {
            if (IsCommandEnabled)
            {
                TitleLabel.TextColor = TextColor;
            }
            else
            {
                TitleLabel.TextColor = DisabledTextColor != Color.Default ? DisabledTextColor : GetDisabledColor();
            }
        }

        /// <summary>
        /// Each RGB channel is the midpoint between background and text. For example, a background
        /// R of 1.0 and a text R of 0.0 give 0.5. Alpha comes from the three-argument constructor.
        /// </summary>
        Color GetDisabledColor()
        {
            return new Color(BackgroundColor.R + (TextColor.R - BackgroundColor.R) / 2, BackgroundColor.G + (TextColor.G - BackgroundColor.G) / 2, BackgroundColor.B + (TextColor.B - BackgroundColor.B) / 2);
        }

        /// <summary>
        /// Every call with a non-null command sets the label color and marks the control dirty,
        /// whether the state changed or not.
        /// </summary>
        void UpdateEnabledState(ICommand cmd, object par)
        {
            if (cmd == null)
            {
                IsCommandEnabled = false;
                return;
            }
            
            if (cmd.CanExecute(par))
            {
                TitleLabel.TextColor = TextColor;
                IsCommandEnabled = true;
                MakeDirty();
            }
            else
            {
                // This reads the property, so an unset disabled color resolves to GetDisabledColor
                // here.
                TitleLabel.TextColor = DisabledTextColor;
                IsCommandEnabled = false;
                MakeDirty();
            }
        }

        public void OnCommandCanExecuteChanged(object sender, EventArgs e)
        {
            UpdateEnabledState(Command, CommandParameter);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            Size titleLabelSize = Size.Zero;
            // The margin is three standard spaces on each side of the title, and it is subtracted
            // from the available width before measuring.
            TextHorizontalMargin = 3 * AppConstants.StandardSpace;
            var minHeight = AppConstants.PushButtonHeight * 0.75;

            if (!string.IsNullOrEmpty(TitleLabel.Text))
            {
                switch (measureConstraint)
                {
                    case MeasureConstraint.Width:
                    case MeasureConstraint.WidthUpTo:
                        // Width-driven constraints measure with unbounded height, so the text can
                        // wrap to as many lines as it needs.
                        titleLabelSize = TitleLabel.MeasureText(width - 2 * TextHorizontalMargin, double.PositiveInfinity);
                        break;
                    case MeasureConstraint.Height:
                    case MeasureConstraint.HeightUpTo:
                        titleLabelSize = TitleLabel.MeasureText(double.PositiveInfinity, height);
                        break;
                    default:
                        titleLabelSize = TitleLabel.MeasureText(width - 2 * TextHorizontalMargin, height);
                        break;
                }

                // Only the "UpTo" width constraints shrink the width to fit the text, so the label
                // later gets exactly its measured width plus margins.
                switch (measureConstraint)
                {
                    case MeasureConstraint.WidthUpTo:
                        width = titleLabelSize.Width + 2 * TextHorizontalMargin;
                        break;
                    case MeasureConstraint.WidthAndHeightUpTo:
                        width = titleLabelSize.Width + 2 * TextHorizontalMargin;
                        break;
                }
            }

            // With empty text, titleLabelSize stays zero. The height becomes the larger of two
            // standard spaces and 75% of a push button's height, and the width becomes 2 × margin.
            double realHeight = titleLabelSize.Height + 2 * AppConstants.StandardSpace;
            if (realHeight < minHeight)
            {
                realHeight = minHeight;
            }

            var res = new Size(titleLabelSize.Width + 2 * TextHorizontalMargin, realHeight);
            if (!string.IsNullOrEmpty(TitleLabel.Text))
            {
                // This centers the label vertically, with a one-unit downward nudge on UWP only.
                var y = (realHeight - titleLabelSize.Height) / 2 + (Device.RuntimePlatform == Device.UWP ? 1 : 0);
                if (shouldLayout)
                {
                    TitleLabel.Layout(GetBounds(TextHorizontalMargin, y, width - 2 * TextHorizontalMargin, titleLabelSize.Height));
                }
            }

            return res;
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvas canvas = e.Surface.Canvas;

            canvas.Clear(BackgroundColor.ToSKColor());

            float tpadd = 6f;

            // Precedence: selected (hover red or red), then pressed, then hovered, then
            // BackgroundFillColor.
            var paint = IsSelected() ? IsHovered ? Colors.RedHoverButtonColor().ToSKColor().ToPaint() : Colors.Red.ToSKColor().ToPaint() : IsPressed ? Colors.SimplePressedColor().ToSKColor().ToPaint() : IsHovered ? Colors.SimpleHoverColor().ToSKColor().ToPaint() : BackgroundFillColor.ToSKColor().ToPaint();
            paint.Style = SKPaintStyle.Fill;
            paint.IsAntialias = true;
            // The shadow has a blur equal to the padding, and the shape is inset by the same
            // padding so the shadow stays on the surface.
            paint.ImageFilter = SKImageFilter.CreateDropShadow(0, 0, tpadd, tpadd, Colors.DropShadowStartColor());

            float verticalPadding = tpadd;
            // The rectangle is inset tpadd on every side of the canvas in pixels, with corner
            // radius 5.
            canvas.DrawRoundRect(tpadd, verticalPadding, e.Info.Width - 2 * tpadd, e.Info.Height - 2 * verticalPadding, 5, 5, paint);
        }

        public event EventHandler Clicked;

        /// <summary>
        /// Subscribers to Clicked are notified even when the control or command is disabled; only
        /// Execute is gated.
        /// </summary>
        void OnClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command != null && IsEnabled && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
