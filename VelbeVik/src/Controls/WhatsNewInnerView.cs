/*
 * Shows a "what's new" panel: a title bar, a scrolling stack of NewFeatureButton items and two
 * buttons bound to the view model's OK and read-later commands. OnGoodLayout places every child by
 * hand. It also stores the scroller's frame in _rect, which Draw then fills and outlines with
 * SkiaSharp. The scroll position flows both ways: the scroller's ScrollPositionChanged writes into
 * WhatsNewViewModel.ScrollPosition, while the view model's UpdateScrollPosition event and a width
 * change (such as a rotation) push the stored position back into the scroller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.PopOutMenu;
using VelbeVik.Pages;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    public class WhatsNewInnerView : TileButtonBase2
    {
        /// <summary>
        /// Mirrors the stack's children, so the last feature can have its separator removed.
        /// </summary>
        private readonly List<NewFeatureButton> _features;
        /// <summary>
        /// Frame around the scroller in layout units. It starts equal to SKRect.Empty, so Draw
        /// skips the frame until the first layout.
        /// </summary>
        private SKRect _rect;
        private double _margin;

        public WhatsNewInnerView() : base()
        {
            _features = new List<NewFeatureButton>();
            _rect = new SKRect();
            Init();
        }

        private ProductTitleBar _titleHeader;
        private TileButton2 _okButton;
        private TileButton2 _readLaterButton;

        private PositionScrollView _scroller;
        private BasicDynamicLayout _scrollerStack;

        private void Init()
        {
            ClearAllViews();
            BackgroundColor = Colors.BackgroundColor();

            _scroller = new PositionScrollView
            {
                BackgroundColor = Colors.BackgroundColor(),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };
            _scroller.ScrollPositionChanged += ScrollPositionChanged;
            Children.Add(_scroller);

            _scrollerStack = new BasicDynamicLayout
            {
                BackgroundColor = Colors.ControlsBackgroundColor()
            };
            _scroller.Content = _scrollerStack;


            _titleHeader = new ProductTitleBar(true) { Text = "WhatsNew_Title".Localize() };
            Children.Add((_titleHeader));


            _okButton = new TileButton2 { Kind = TileButton2.TileButtonStyle.WireFrame, WrapText = false, Text = "Ok_Got_It_Button".Localize(), AutomationId = "WhatsNewOkBtn" };
            Children.Add(_okButton);

            _readLaterButton = new TileButton2 { Kind = TileButton2.TileButtonStyle.Engage, WrapText = false, Text = "Read_Later_Button".Localize(), AutomationId = "WhatsNewLaterBtn" };
            Children.Add(_readLaterButton);
        }

        protected override bool IsDrawable => true;

        private double _previousWidth;


        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Only a width change of at least one unit re-applies the scroll position: 375 to 812
            // does, 375 to 375.4 does not, and a change of height alone never does.
            if (Math.Abs(_previousWidth - width) < 1) return;

            _previousWidth = width;
            RefreshScrollAfterRotation();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Features are rebuilt on each binding context change, and the view model handler is
            // added each time as well.
            if (!(BindingContext is WhatsNewViewModel context)) return;

            context.UpdateScrollPosition += UpdateScrollPositionHandler;

            _okButton.Command = context.OkCommand;
            _readLaterButton.Command = context.ReadLaterCommand;

            // The features come from a new WhatsNewPopOutContext, not from the binding context.
            var popOutMenu = new WhatsNewPopOutContext();

            // Both lists are cleared together so _features stays in step with the stack's
            // children.
            _scrollerStack.Children.Clear();
            _features.Clear();

            foreach (var feature in popOutMenu.NewFeatures)
            {
                var presenter = new NewFeatureButton
                {
                    BindingContext = feature
                };

                _scrollerStack.Children.Add(presenter);
                _features.Add(presenter);
            }

            // Last() needs at least one feature; with an empty NewFeatures it throws.
            _features.Last().HasSeparator = false;
        }

        private void UpdateScrollPositionHandler(object sender, int e)
        {
            // The setter only records the value and raises ScrollPositionChanged, which writes it
            // back to the view model. ForceUpdateScrollPosition is what asks subscribers to move
            // the content.
            _scroller.ScrollPosition = e;
            _scroller.ForceUpdateScrollPosition();
        }

        private void RefreshScrollAfterRotation()
        {
            // A stored position of zero is the top, so there is nothing to restore.
            if (!(BindingContext is WhatsNewViewModel context) || context.ScrollPosition == 0) return;
            _scroller.ScrollPosition = context.ScrollPosition;
            _scroller.ForceUpdateScrollPosition();
        }

        private void ScrollPositionChanged(object sender, int offset)
        {
            if (!(BindingContext is WhatsNewViewModel context)) return;
            context.ScrollPosition = offset;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Safe-area margins are removed for placement and added back in the returned size.
            width -= SafeArea.HorizontalMargins;

            _margin = AppConstants.ContentMargin;
            var xStart = SafeArea.Left + _margin;
            var yStart = _margin;

            var titleSize = _titleHeader.Measure(width - 2 * _margin, double.PositiveInfinity).Request;
            _titleHeader.Layout(GetBounds(xStart, yStart, titleSize.Width, titleSize.Height));
            yStart += titleSize.Height + _margin;

            // Each button may take half the width less one margin. At width 400 and margin 16,
            // each gets (400 - 16) / 2 = 192, and the pair is then centred with one margin between
            // them.
            var buttonWidth = (width - _margin) / 2;
            var okButtonSize = _okButton.Measure(buttonWidth, double.PositiveInfinity).Request;
            var readLaterButtonSize = _readLaterButton.Measure(buttonWidth, double.PositiveInfinity).Request;
            var buttonsWidth = okButtonSize.Width + readLaterButtonSize.Width + _margin;
            var buttonsXStart = (width - buttonsWidth) / 2;  // Center buttons
            var buttonsHeight = Math.Max(okButtonSize.Height, readLaterButtonSize.Height);

            // The scroller gets what is left under the title after the buttons and one margin. At
            // height 600, with yStart at 72 and 44-unit buttons, it gets 600 - 72 - 44 - 16 = 468.
            var scrollerHeight = height - yStart - buttonsHeight - _margin;

            // Measure layout
            _scrollerStack.Layout(new Rectangle(0, 0, width - 2 * _margin - (Device.RuntimePlatform != "UWP" ? 0 : 2 - 2 * xStart), height)); // Small hack to get correct layout height after that.
            // An unbounded height yields the stack's natural content height, and the next line
            // resizes the stack to that height in place.
            var stackSize = _scrollerStack.Measure(width - 2 * _margin - 2 - 2 * xStart, double.PositiveInfinity).Request;
            _scrollerStack.Layout(GetBounds(_scrollerStack.X, _scrollerStack.Y, _scrollerStack.Width, stackSize.Height));

            // Shorter content shrinks the scroller to fit, so the buttons sit just below it.
            // Content of 300 gives 302, the extra 2 covering the one-unit inset on each side
            // below.
            if (stackSize.Height > 0 && stackSize.Height < scrollerHeight)
            {
                scrollerHeight = stackSize.Height + 2;
            }

            // The one-unit inset on every edge keeps the scroller from covering the frame drawn at
            // _rect.
            _scroller.Layout(GetBounds(xStart + 1, yStart + 1, width - 2 * _margin - 2, scrollerHeight - 2));
            // Goes from the margin origin to one unit past the scroller's right and bottom, so the
            // frame encloses the scroller with a one-unit gap.
            _rect = new SKRect((float)xStart, (float)yStart, (float)(_scroller.Bounds.Right + 1), (float)(_scroller.Bounds.Bottom + 1));

            // The buttons start half a margin below the scroller.
            yStart += scrollerHeight + _margin / 2;
            _okButton.Layout(GetBounds(buttonsXStart, yStart, okButtonSize.Width, okButtonSize.Height));
            _readLaterButton.Layout(GetBounds(buttonsXStart + okButtonSize.Width + _margin, yStart, readLaterButtonSize.Width, readLaterButtonSize.Height));

            return new Size(width + SafeArea.HorizontalMargins, height);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);

            if (_rect != SKRect.Empty)
            {
                DrawBackground(e.Surface.Canvas, _rect);
                DrawFrame(e.Surface.Canvas, _rect);
            }
        }

        private void DrawFrame(SKCanvas canvas, SKRect rect)
        {
            // The corners are scaled with ScaleDimension, the same scaling DrawBackground uses, so
            // the fill and the border line up.
            var topLeft = new SKPoint(ControlsBase.EmptyTileButton.ScaleDimension(rect.Left), ControlsBase.EmptyTileButton.ScaleDimension(rect.Top));
            var topRight = new SKPoint(ControlsBase.EmptyTileButton.ScaleDimension(rect.Right), ControlsBase.EmptyTileButton.ScaleDimension(rect.Top));
            var bottomLeft = new SKPoint(ControlsBase.EmptyTileButton.ScaleDimension(rect.Left), ControlsBase.EmptyTileButton.ScaleDimension(rect.Bottom));
            var bottomRight = new SKPoint(ControlsBase.EmptyTileButton.ScaleDimension(rect.Right), ControlsBase.EmptyTileButton.ScaleDimension(rect.Bottom));
            canvas.DrawLine(topLeft, topRight, Colors.BorderColor().ToSKColor().ToPaint());
            canvas.DrawLine(bottomLeft, bottomRight, Colors.BorderColor().ToSKColor().ToPaint());
            canvas.DrawLine(topLeft, bottomLeft, Colors.BorderColor().ToSKColor().ToPaint());
            canvas.DrawLine(topRight, bottomRight, Colors.BorderColor().ToSKColor().ToPaint());
        }

        private static void DrawBackground(SKCanvas canvas, SKRect rect)
        {
#pragma warning disable 618
            // The fill is inset by one unit at the left and top and is two units smaller in each
            // size, so it leaves the border lines uncovered.
            canvas.DrawRect(
                ControlsBase.EmptyTileButton.ScaleDimension(rect.Left + 1f),
                ControlsBase.EmptyTileButton.ScaleDimension(rect.Top + 1f),
                ControlsBase.EmptyTileButton.ScaleDimension(rect.Width - 2f),
                ControlsBase.EmptyTileButton.ScaleDimension(rect.Height - 2f),
                new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = Colors.BackgroundColor().ToSKColor()
                });
#pragma warning restore 618
        }
    }
}
