/*
 * News tile of fixed height 192 with the image on top, the publish date under it on the right, and
 * title text below. Markers for video, internal and unread items and a hover frame are SkiaSharp
 * drawables in one DrawingOverlay laid over the tile. Property setters switch their visibility,
 * and OnGoodLayout sets their boundaries on each pass. FillBackground lets the image grow while
 * the title shrinks to its measured height.
 */
using System;
using Xamarin.Forms;
using VelbeVik.Base.Drawable;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities;

namespace VelbeVik.Controls.NewsAndEvents
{
    public class NewsTileButton : TileButton2
    {
        /// <summary>
        /// Side length, in logical units, of the internal and unread corner markers.
        /// </summary>
        private const float TriangleSize = 26;

        private readonly DrawingOverlay _drawingOverlay;
        private readonly NewsHasNotBeenReadMarker _hasNotBeenReadMarker;
        private readonly HoverBorder _hoverMarker;
        private readonly FocalImageButton _imageButton;
        private readonly NewsInternalMarker _internalMarker;
        private readonly NewsPlayButton _newsPlayButton;
        private readonly ExtendedLabel _publishDateLabel;

        /// <summary>
        /// _imageButtonHeight is recomputed on each layout; the others let setters skip repeated
        /// values.
        /// </summary>
        private bool _fillBackground;
        private double _imageButtonHeight;
        private string _imagePath;
        private string _publishDate;
        private string _imageResource;
        private bool _isVideo;

        public NewsTileButton()
        {
            TitleLabel.Ellipsis = EllipsisMode.MultiLineEllipsis;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            TitleLabel.FontStyle = FontStyleProvider.FSCarouselStandardText;

            _imageButton = new FocalImageButton
            {
                ScalingMode = ScalingModeKind.Fill
            };
            Children.Add(_imageButton);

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
            // The hover frame is the only drawable added up front and is always visible; it
            // decides from the tile's state what to draw.
            _hoverMarker.IsVisible = true;
            _drawingOverlay.AddDrawable(_hoverMarker);
        }

        public string PublishDate
        {
            get => _publishDate;
            set
            {
                // Equal values return early; unlike the image setters, a date change does not call
                // MakeDirty.
                if (value == _publishDate)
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
                // Setting false hides the marker without removing it from the overlay; setting
                // true calls AddDrawable each time.
                _newsPlayButton.IsVisible = value;
                if (value)
                {
                    _drawingOverlay.AddDrawable(_newsPlayButton);
                }
            }
        }

        public bool IsInternal
        {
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

        public string ImagePath
        {
            get => _imagePath;
            set
            {
                if (value == _imagePath)
                {
                    return;
                }

                // A new image path or resource changes whether the image area is laid out, so the
                // tile calls MakeDirty.
                _imagePath = value;
                _imageButton.ImagePath = value;
                MakeDirty();
            }
        }

        public string ImageResource
        {
            get => _imageResource;
            set
            {
                if (value == _imageResource)
                {
                    return;
                }

                _imageResource = value;
                _imageButton.ImageResource = value;
                MakeDirty();
            }
        }

        public bool FillBackground
        {
            get => _fillBackground;

            set
            {
                if (value != _fillBackground)
                {
                    _fillBackground = value;
                    MakeDirty();
                }
            }
        }

        public double TileHeight => 192;

        /// <summary>
        /// The tile does not draw itself; the overlay paints the markers.
        /// </summary>
        protected override bool IsDrawable => false;

        /// <summary>
        /// Redraws the overlay when the press ends, so HoverBorder's pressed frame is replaced.
        /// </summary>
        protected override void OnRelease()
        {
            _drawingOverlay.Invalidate();
        }

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            Utilities.Layout.MeasureConstraint measureConstraint)
        {
            // The image takes two thirds of the tile height, 128 of 192.
            _imageButtonHeight = TileHeight * 2 / 3;
            var padding = 2 * AppConstants.StandardSpace;
            var y = _imageButtonHeight;

            var publishDateSize = _publishDateLabel.MeasureText(width, TileHeight);
            if (shouldLayout)
            {
                // The date is placed 0.3 of the padding below the image, right-aligned.
                y += 0.3f * padding;
                _publishDateLabel.Layout(
                    GetBounds(
                        width - publishDateSize.Width,
                        y,
                        publishDateSize.Width,
                        publishDateSize.Height
                    )
                );
            }

            y += publishDateSize.Height + 0.3f * padding;

            var titleSize = TitleLabel.MeasureText(width, TileHeight - y);
            // The title gets its measured height plus 1 when more than 1.1 units are spare,
            // otherwise all remaining height minus 1. With padding 10 and a 15-high date: y = 128
            // + 3 + 15 + 3 = 149, leaving 43; a 36-high title gets 37, and the tile ends at 186.
            var heighToOccupy = TileHeight - y - titleSize.Height > 1.1 ? titleSize.Height + 1 : TileHeight - y - 1;
            // FillBackground keeps the title at its own height and gives the rest to the image:
            // 192 - 36 - 10 = 146, title at 156, tile ends at 192.
            if (FillBackground)
            {
                heighToOccupy = Math.Min(heighToOccupy, titleSize.Height);
                _imageButtonHeight = TileHeight - heighToOccupy - padding;
                y = _imageButtonHeight + padding;
            }

            var physicalWidth = (float) width;

            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(0, y, titleSize.Width, heighToOccupy));
            }

            y += heighToOccupy;

            // Without any image the button is not laid out, and the hover frame covers the whole
            // tile down to y.
            if (!string.IsNullOrEmpty(ImagePath) || ImageResource != null)
            {
                var imageButtonRectangle = new Xamarin.Forms.Rectangle(0, 0, physicalWidth, _imageButtonHeight);
                if (shouldLayout)
                {
                    _imageButton.Layout(imageButtonRectangle);
                }

                _hoverMarker.Boundary = new SkiaSharp.SKRect(
                    (float) imageButtonRectangle.Left,
                    (float) imageButtonRectangle.Top,
                    (float) (imageButtonRectangle.Left + imageButtonRectangle.Width),
                    (float) (imageButtonRectangle.Top + imageButtonRectangle.Height)
                );
            }
            else
            {
                _hoverMarker.Boundary = new SkiaSharp.SKRect(0, 0, physicalWidth, (float) y);
            }

            // SKRect's right and bottom slots receive the marker size, not coordinates; the marker
            // classes add Left + Right and Top + Bottom to get the far edges. The internal marker
            // sits at the bottom-right of the image, the unread marker at the top-right of the
            // tile.
            _internalMarker.Boundary = new SkiaSharp.SKRect(
                physicalWidth - TriangleSize,
                (float) _imageButtonHeight - TriangleSize,
                TriangleSize,
                TriangleSize
            );
            _hasNotBeenReadMarker.Boundary = new SkiaSharp.SKRect(
                physicalWidth - TriangleSize,
                0,
                TriangleSize,
                TriangleSize
            );
            _newsPlayButton.Boundary = new SkiaSharp.SKRect(0, 0, physicalWidth, (float) _imageButtonHeight);

            if (shouldLayout)
            {
                // One unit wider than the tile, ending at the same y as the returned height.
                _drawingOverlay.Layout(new Rectangle(0, 0, physicalWidth + 1, y));
            }

            return new Size(width, y);
        }
    }
}
