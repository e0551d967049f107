/*
 * Draws one news tile: a centered publish date above a multi-line title, a border stroked with a
 * width-1 pen, and an overlay of drawable markers for hover, internal, unread and video state. The
 * constructor creates all markers but adds only the hover marker to the overlay. The IsInternal,
 * IsNew and IsVideo setters add their marker when set to true and otherwise only hide it.
 * OnGoodLayout measures both labels, places them when asked, and recomputes each marker boundary
 * from the tile size.
 */
using VelbeVik.Base.Drawable;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.NewsAndEvents;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.News
{
    public class NewsNotificationsTileButton : TileButton2
    {
        /// <summary>
        /// Edge length of the corner markers.
        /// </summary>
        private const float TriangleSize = 26f;
        private readonly DrawingOverlay _drawingOverlay;
        private readonly NewsHasNotBeenReadMarker _hasNotBeenReadMarker;
        private readonly HoverBorder _hoverMarker;
        private readonly NewsInternalMarker _internalMarker;
        private readonly NewsPlayButton _newsPlayButton;
        private readonly ExtendedLabel _publishDateLabel;
        private bool _isVideo;
        private readonly SKPaint _pen;
        private string _publishDate;

        public NewsNotificationsTileButton()
        {
            // Shared by Draw for the border and by OnGoodLayout for the inset drawing rectangle.
            _pen = SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor(), SKPaintStyle.Stroke, 1f);
            TitleLabel.Ellipsis = EllipsisMode.MultiLineEllipsis;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            TitleLabel.FontStyle = FontStyleProvider.FSHeader;

            _publishDateLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSIcon
            };
            Children.Add(_publishDateLabel);

            _drawingOverlay = new DrawingOverlay();
            Children.Add(_drawingOverlay);

            _internalMarker = DrawableItemFactory.CreateDrawableItem<NewsInternalMarker>();
            _hasNotBeenReadMarker = DrawableItemFactory.CreateDrawableItem<NewsHasNotBeenReadMarker>();
            _newsPlayButton = DrawableItemFactory.CreateDrawableItem<NewsPlayButton>();

            _hoverMarker = DrawableItemFactory.CreateDrawableItem<HoverBorder>();
            // The hover marker is always in the overlay and visible.
            _hoverMarker.IsVisible = true;
            _drawingOverlay.AddDrawable(_hoverMarker);
        }

        public string PublishDate
        {
            get => _publishDate;
            set
            {
                // Skips the label update when the text is unchanged.
                if(value == _publishDate)
                {
                    return;
                }

                _publishDate = value;
                _publishDateLabel.Text = _publishDate;
            }
        }

        public bool IsVideo
        {
            get => _isVideo;
            set
            {
                _isVideo = value;
                // Visibility follows the flag; the play button joins the overlay only when the
                // flag is set to true.
                _newsPlayButton.IsVisible = value;
                if (value)
                {
                    _drawingOverlay.AddDrawable(_newsPlayButton);
                }
            }
        }

        public bool IsInternal
        {
            // The marker's visibility is the only store for this flag.
            get => _internalMarker.IsVisible;
            set
            {
                _internalMarker.IsVisible = value;
                if (value)
                {
                    _drawingOverlay.AddDrawable(_internalMarker);
                }
            }
        }

        public bool IsNew
        {
            get => _hasNotBeenReadMarker.IsVisible;
            set
            {
                _hasNotBeenReadMarker.IsVisible = value;
                if (value)
                {
                    _drawingOverlay.AddDrawable(_hasNotBeenReadMarker);
                }
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);

            // Outlines the surface, pulling the right and bottom edges in by the scaled stroke
            // width so that those lines stay on the surface.
            var path = new SKPath();
            path.MoveTo(new SKPoint(e.Info.Rect.Left, e.Info.Rect.Top));
            path.LineTo(new SKPoint(e.Info.Rect.Right - EmptyTileButton.ScaleDimension(_pen.StrokeWidth), e.Info.Rect.Top));
            path.LineTo(new SKPoint(e.Info.Rect.Right - EmptyTileButton.ScaleDimension(_pen.StrokeWidth), e.Info.Rect.Bottom - EmptyTileButton.ScaleDimension(_pen.StrokeWidth)));
            path.LineTo(new SKPoint(e.Info.Rect.Left, e.Info.Rect.Bottom - EmptyTileButton.ScaleDimension(_pen.StrokeWidth)));
            path.Close();
            e.Surface.Canvas.DrawPath(path, _pen);
        }

        protected override void OnRelease()
        {
            // Redraws the overlay markers when a press ends.
            _drawingOverlay.Invalidate();
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Padding used around and between the labels.
            var halfStandardSpace = 3f * AppConstants.StandardSpace;
            // The title is measured with the padding taken off the width.
            var titleSize = TitleLabel.MeasureText(width - halfStandardSpace, height);
            var publishDateLabelSize = _publishDateLabel.MeasureText(width, height);
            // The title gets the height left after the date label and the padding, which Android
            // subtracts twice and other platforms once.
            var titleHeight = Device.RuntimePlatform == Device.Android ? height - publishDateLabelSize.Height - halfStandardSpace * 2 : height - publishDateLabelSize.Height - halfStandardSpace;

            if (shouldLayout)
            {
                // The date is centered horizontally and placed the padding below the top.
                _publishDateLabel.Layout(new Rectangle((width - publishDateLabelSize.Width) / 2, halfStandardSpace, publishDateLabelSize.Width, publishDateLabelSize.Height));
                TitleLabel.Layout(new Rectangle((width - titleSize.Width) / 2, _publishDateLabel.Y + halfStandardSpace, titleSize.Width, titleHeight));
            }

            // Insets by the stroke width on every side, e.g. a 100×60 tile gives left 1, top 1,
            // right 99, bottom 59.
            var drawingRect = new Rectangle(_pen.StrokeWidth, _pen.StrokeWidth, width - 2f * _pen.StrokeWidth, height - 2f * _pen.StrokeWidth);
            _hoverMarker.Boundary = new SKRect((float) drawingRect.Left, (float) drawingRect.Top, (float) drawingRect.Right, (float) drawingRect.Bottom);
            _internalMarker.Boundary = new SKRect((float) (width - TriangleSize), (float) (height - TriangleSize), TriangleSize, TriangleSize);
            _hasNotBeenReadMarker.Boundary = new SKRect((float) width - TriangleSize, 0, TriangleSize, TriangleSize);
            // The play button spans the whole tile.
            _newsPlayButton.Boundary = new SKRect(0, 0, (float) width, (float) height);
            if (shouldLayout)
            {
                // The overlay covers the whole tile so the marker boundaries share its
                // coordinates.
                _drawingOverlay.Layout(new Rectangle(0, 0, width, height));
            }

            return new Size(width, height);
        }
    }
}
