/*
 * Fills its bounds with a content view scaled to cover them at a fixed aspect ratio, cropped by
 * clipping, and lays an optional overlay view exactly over the bounds. Replacing either view
 * resets the remembered width, so the next layout pass runs again.
 */
using System.Collections.Generic;
using VelbeVik.Base;
using VelbeVik.Controls;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Base
{
    public class OverlayLayout : AbsoluteLayout
    {
        private View _content;
        private View _overlayView;

        public OverlayLayout()
        {
            BackgroundColor = Colors.GrayLight;
            IsClippedToBounds = true;
        }

        public View OverlayView
        {
            get { return _overlayView; }
            set
            {
                if (_overlayView != null)
                {
                    Children.Remove(_overlayView);
                }

                _overlayView = value;
                _previousWidth = double.NaN;
                // A null value clears the overlay and is not added as a child.
                if (_overlayView != null)
                {
                    Children.Add(_overlayView);
                }
            }
        }

        /// <summary>
        /// Content always goes in at index 0, so the overlay, added later, is drawn above it.
        /// </summary>
        public View Content
        {
            get { return _content; }
            set
            {
                if (_content != null)
                {
                    Children.Remove(_content);
                }

                _content = value;
                _previousWidth = double.NaN;
                Children.Insert(0, _content);
            }
        }

        /// <summary>
        /// Child measure changes never trigger a layout; only a size change or replacing a view
        /// does.
        /// </summary>
        protected sealed override void OnChildMeasureInvalidated() { }
        private double _previousWidth;
        private double _previousHeight;

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(widthConstraint, HeightRequest));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            int adjustByHeight = 0;
            int ajustByWidth = 0;
            // Laid out on a size change or after a view is replaced. Content must be set first, or a
            // null reference is thrown.
            if (width != _previousWidth || height != _previousHeight)
            {
                _previousWidth = width; _previousHeight = height;
                // The ratio is width over height: 3:4 in portrait and 4:3 in landscape.
                double ratio = AppConstants.IsPortrait ? (3/4f) : (4/3f);
                int videoWidth; int videoHeight;
                // The content is sized to cover the bounds and centred by shifting it up or left
                // by half the overflow. For example, a landscape area of 800 by 400 gives
                // 800/(4/3) = 600, which is more than 400, so the content is 800 by 600 and placed
                // at Y minus 100.
                if ((width/ratio) > height)
                {
                    videoWidth = (int) width;
                    videoHeight = (int) (width/ratio);
                    adjustByHeight = (int) ((videoHeight - height)/2f);
                } else
                {
                    videoHeight = (int) height;
                    videoWidth = (int) (height*ratio);
                    ajustByWidth = (int) ((videoWidth - width)/2f);
                }

                _content.Layout(new Rectangle(x - ajustByWidth, y - adjustByHeight, videoWidth, videoHeight));
                _overlayView?.Layout(new Rectangle(x, y, width, height));
            }
        }
    }
}
