/*
 * A SkiaSharp-drawn progress bar made of a black frame, a background fill, and a filled portion
 * whose width is Progress (0 to 1) of the inner width. When IsUnknown is set, a block 20% wide
 * also slides across the bar, driven by a repeating animation that advances `_animStep` by one per
 * tick and redraws. In right-to-left mode the roles swap: the background is painted in MainColor
 * and a background-coloured rect covers the left part, so the main colour grows from the right.
 * Nothing inside the frame is drawn unless IsActive is true.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class ConnectProgressBar : TileButtonBase2
    {
        const string _animationName = "anim";
        Animation _animation = null;
        /// <summary>
        /// Position of the indeterminate block as a step count from 0 to 100, where one step is one
        /// hundredth of the inner width.
        /// </summary>
        double _animStep;

        public ConnectProgressBar()
        {
            this.BackgroundColor = Colors.ControlsBackgroundColor();

            this.ClearAllViews();

            this.MainColor = Colors.ProgressBarMainColor().ToSKColor();
            this.UnknownColor = Colors.ProgressBarUnknownColor().ToSKColor();

            this.InitAnimation();
        }

        protected override bool IsDrawable => true;

        // typical structure for a boolean property
        bool _isActive = false;
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (value != _isActive)
                {
                    _isActive = value;
                    Invalidate();
                }
            }
        }

        public bool NoFrame { get; set; } = false;

        bool _isUnknown = false;
        public bool IsUnknown
        {
            get => _isUnknown;
            set
            {
                if (value != _isUnknown)
                {
                    _isUnknown = value;
                    Invalidate();
                }
            }
        }

        float _progress = 0;

        public virtual double Progress
        {
            get => _progress;
            set
            {
                // Values outside 0 to 1 are ignored rather than clamped, and changes smaller than
                // 0.01 are dropped; for example, going from 0.50 to 0.505 does not redraw.
                if (value >= 0 && value <= 1 && Math.Abs(value - _progress) >= 0.01)
                {
                    _progress = (float)value;
                    if (this.IsVisible)
                    {
                        // The redraw is skipped while the bar is hidden or has no bounds yet, and
                        // it is posted to the main thread so Progress can be set from any thread.
                        if (!this.Bounds.IsEmpty)
                        {
                            Device.BeginInvokeOnMainThread(() => {
                                try
                                {
                                    Invalidate();
                                }
                                catch (Exception) {
                                }
                            });
                        }
                    }
                }
            }
        }

        bool _horizontalMargin;
        public bool HorizontalMargin
        {
            get => _horizontalMargin;
            set
            {
                if (value != _horizontalMargin)
                {
                    _horizontalMargin = value;
                    Invalidate();
                }
            }
        }

        public SKColor UnknownColor { get; set; }
        public SKColor MainColor { get; set; }

        public void CancelAnimation()
        {
            // After this, InitAnimation can create a new animation, for example after
            // IsRightToLeft changes.
            this.AbortAnimation(_animationName);
            _animation = null;
        }

        // init the animation
        public void InitAnimation()
        {
            // The direction is fixed when the animation is created, so later changes to
            // IsRightToLeft have no effect until CancelAnimation is called.
            if(_animation != null)
            {
                return;
            }

            if (IsRightToLeft)
            {
                _animation = new Animation((e) => {
                    // The eased value `e` is ignored; every tick moves one step, wrapping from
                    // below 1 back to 100 in right-to-left mode and from above 100 back to 0
                    // otherwise.
                    _animStep--;
                    if (_animStep < 1)
                    {
                        _animStep = 100;
                    }
                    this.Invalidate();
                }, 1, 0, Easing.CubicInOut);
            }
            else
            {
                _animation = new Animation((e) => {
                    _animStep++;
                    if (_animStep > 100)
                    {
                        _animStep = 0;
                    }
                    this.Invalidate();
                }, 0, 1, Easing.CubicInOut);
            }
            // Ticks every 16 ms over a 100 ms cycle and repeats forever because the repeat
            // callback always returns true.
            _animation.Commit(this, _animationName, 16, 100, Easing.CubicIn, null, () => true);
        }

        SKRect GetInnerRect(SKRect rect)
        {
            // Without HorizontalMargin the whole surface rect is used; with it, the bar is
            // narrowed using AppConstants.ContentMargin.
            if(!_horizontalMargin)
            {
                return rect;
            }
            return new SKRect((float)(rect.Left + AppConstants.ContentMargin), rect.Top, (float)(rect.Width - AppConstants.ContentMargin * 2), rect.Height);
        }

        protected virtual void OnDrawBackground(SKCanvas canvas, SKRect rect)
        {
            if (!NoFrame)
            {
                SKPaint frameBackgroudPain = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = EmptyTileButton.ScaleDimension(2),
                    Color = Colors.Black.ToSKColor()
                };

                // top (horizontal)
                canvas.DrawLine(rect.Left, rect.Top, rect.Right, rect.Top, frameBackgroudPain);

                // left (vertical)
                canvas.DrawLine(rect.Left, rect.Top, rect.Left, rect.Bottom, frameBackgroudPain);

                // bottom (horizontal)
                canvas.DrawLine(rect.Left, rect.Bottom, rect.Right, rect.Bottom, frameBackgroudPain);

                // right (vertical)
                canvas.DrawLine(rect.Right, rect.Top, rect.Right, rect.Bottom, frameBackgroudPain);
            }

            SKPaint backgroundPaint = new SKPaint
            {
                Color = IsRightToLeft ? this.MainColor : this.BackgroundColor.ToSKColor()
            };

            // With a frame, the fill is passed through RectBorder with a scaled width of 1; with
            // NoFrame it covers the whole rect.
            canvas.DrawRect(NoFrame ? rect : rect.RectBorder(EmptyTileButton.ScaleDimension(1)), backgroundPaint);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            if(Width > 0 && Height > 0)
            {
                SKRect innerRect = GetInnerRect(e.Info.Rect);
                OnDrawBackground(canvas, innerRect);

                // The gap between the frame and the fill, which is zero when there is no frame.
                var spacer = EmptyTileButton.ScaleDimension(NoFrame ? 0 : 1);

                if (IsActive)
                {
                    // In left-to-right mode the sliding block is drawn first, so the progress fill
                    // paints over it; in right-to-left mode it is drawn last, on top.
                    if (this.IsUnknown && !IsRightToLeft)
                    {
                        DrawUnknownBar(canvas, innerRect, spacer);
                    }

                    // With Right 300 and progress 0.4: left-to-right fills up to 120, while
                    // right-to-left covers up to 300 × 0.6 − spacer = 179 in the background
                    // colour, leaving 179–300 in MainColor.
                    var right = innerRect.Right * (IsRightToLeft ? (1 - _progress) : _progress) - (IsRightToLeft ? spacer : 0);
                    var bottom = innerRect.Bottom - spacer;
                    
                    var rect = new SKRect(innerRect.Left + spacer, innerRect.Top + spacer, right < 0 ? spacer : right, bottom);
                    canvas.DrawRect(rect, new SKPaint { Color = IsRightToLeft ? this.BackgroundColor.ToSKColor() : this.MainColor });

                    if (this.IsUnknown && IsRightToLeft)
                    {
                        DrawUnknownBar(canvas, innerRect, spacer);
                    }
                }
            }
        }

        private void DrawUnknownBar(SKCanvas canvas, SKRect innerRect, float spacer)
        {
            // For a 300-wide bar with spacer 1, the block is 60 wide and moves 2.98 per step, so
            // at step 50 it spans 150–210.
            var rectWidth = (float)Math.Round(innerRect.Width * 0.2);
            var shift = (innerRect.Width - 2* spacer) / 100;

            var leftPause = (float)(innerRect.Left + spacer + shift * _animStep);
            var rightPause = leftPause + (IsRightToLeft ? -rectWidth : rectWidth);

            // The moving edge is kept inside the frame; the other edge is not clamped.
            if (rightPause < spacer)
            {
                rightPause = spacer;
            }
            else if (rightPause > innerRect.Right - spacer)
            {
                rightPause = innerRect.Right - spacer;
            }

            var rect = new SKRect(IsRightToLeft ? rightPause : leftPause, spacer, IsRightToLeft ? leftPause : rightPause, innerRect.Bottom - spacer);
            canvas.DrawRect(rect, new SKPaint { Color = this.UnknownColor });
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // An explicit HeightRequest takes precedence over the height offered by the layout.
            return new Size(width, HeightRequest > 0 ? HeightRequest : height);
        }
    }
}
