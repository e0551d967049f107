/*
 * Lays out a filter pop-out as a card that holds subclass-built content above a centred "show
 * selected" button, which runs the bound context's close command. The constructor builds the
 * content. A binding change hands the context to the content and the button. OnGoodLayout then
 * centres both in a box that either covers fixed fractions of the space or, when FitContent is on,
 * is sized to the measured content.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities.Messaging;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentsBrowser.FiltersPopOuts {
    public abstract class BaseDocumentsBrowserPopOutContent : TileButton2 {

        private const float WidthCoveragePercent = 0.75f;
        private const float HeightCoveragePercent = 0.85f;

        private readonly TileButton2 _showSelectedButton;
        private readonly EmptyTileButton _content;

        /// <summary>
        /// Runs from the base constructor, before the subclass constructor body, so overrides may
        /// only use state they set up themselves inside this method.
        /// </summary>
        protected abstract EmptyTileButton CreateContent();

        protected BaseDocumentsBrowserPopOutContent() {
            _content = CreateContent();
            Children.Add(_content);
            _showSelectedButton = new TileButton2 {
                Kind = TileButtonStyle.WireFrame,
                HorizontalTextAlignment = TextAlignment.Center,
                FontStyle = FontStyleProvider.FSStandard,
                Text = "DocumentationSection_Show_Selected".Localize(),
                AutomationId = "Button_DocumentationSection_Show_Selected"
            };
            Children.Add(_showSelectedButton);
        }

        protected override bool IsDrawable => true;

        protected override void OnBindingContextChanged() {
            if (BindingContext is IPopOutContext context) {
                _showSelectedButton.Command = context.CloseCommand;
                _content.BindingContext = context;
            }
        }

        /// <summary>
        /// Returns the box size whatever shouldLayout is, so a measuring pass moves nothing. With
        /// FitContent off, 400×800 gives a box 300 wide and 680 tall at (50, 60). The content gets
        /// that height less the button, two standard spaces and the bottom safe area.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint) {
            var actualHeight = height * HeightCoveragePercent;
            var contentWidth = width * WidthCoveragePercent;
            var buttonSize = _showSelectedButton.Measure(contentWidth, double.PositiveInfinity).Request;
            var destination = new Rectangle(
                (width - contentWidth) / 2,
                (height - actualHeight) / 2,
                contentWidth,
                actualHeight - buttonSize.Height - 2f * AppConstants.StandardSpace - SafeArea.Bottom);
            
            if (FitContent) {
                // The content is measured at the box width with unbounded height. The box height
                // is then rebuilt from that height plus the button, margins and safe area, and the
                // content is centred at its own width rather than the box width.
                var contentSize = _content.GoodMeasure(contentWidth, double.PositiveInfinity, MeasureConstraint.WidthUpTo);
                actualHeight = 1.5 * AppConstants.ContentMargin + AppConstants.StandardSpace + SafeArea.Bottom + contentSize.Height + buttonSize.Height;
                destination = new Rectangle(
                    (width - contentSize.Width) / 2,
                    (height - actualHeight) / 2 + AppConstants.ContentMargin,
                    contentSize.Width,
                    contentSize.Height);
            }
            
            if (shouldLayout) {
                _content.Layout(destination);
                _showSelectedButton.Layout(new Rectangle(
                    (width - buttonSize.Width) / 2,
                    (height - actualHeight) / 2 + actualHeight - (FitContent ? AppConstants.ContentMargin * 0.5 : AppConstants.StandardSpace) - buttonSize.Height - SafeArea.Bottom,
                    buttonSize.Width,
                    buttonSize.Height));
            }
            return new Size(contentWidth, actualHeight);
        }
        
        protected virtual bool FitContent => false;

        public override void Draw(object sender, SKPaintSurfaceEventArgs e) {

            var canvas = e.Surface.Canvas;

            // Clear the background
            canvas.Clear(BackgroundColor.ToSKColor());

            var paint  = Colors.BackgroundColor().ToSKColor().ToPaint();
            paint.Style = SkiaSharp.SKPaintStyle.Fill;
            paint.IsAntialias = true;
            paint.ImageFilter = SkiaSharp.SKImageFilter.CreateDropShadow(
                0f, 0f, 3f, 3f, Colors.DropShadowStartColor(), null, null);
            // The card is inset 3 pixels per side, the blur radius of its unoffset shadow, which
            // leaves room for the shadow on the surface.
            canvas.DrawRoundRect(3, 3, e.Info.Width - 6, e.Info.Height - 6, 5, 5, paint);

        }
    }
}
