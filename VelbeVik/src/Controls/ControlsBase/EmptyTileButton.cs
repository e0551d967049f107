/*
 * Base for tile-like views on an absolute layout that cache one computed size and send both
 * measuring and layout through the single abstract OnGoodLayout. GoodMeasure and LayoutChildren
 * call it only when the size differs from the cached one or MakeDirty was called, while OnMeasure
 * calls it every time without caching. The safe-area overloads of Measure and Layout store
 * SafeArea before delegating to the base, so OnGoodLayout can read it. Subclasses place children
 * through GetBounds, which mirrors against LayoutWidth, so LayoutChildren stores LayoutWidth
 * before laying out.
 */
using VelbeVik.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using MeasureConstraint = VelbeVik.Utilities.Layout.MeasureConstraint;
using AbsoluteLayout = VelbeVik.SubViews.Base.AbsoluteLayout;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Essentials;
using Xamarin.Forms;
using Math = System.Math;
using VelbeVik.SubViews.Base;
namespace VelbeVik.Controls.ControlsBase
{
    public abstract class EmptyTileButton : AbsoluteLayout,IDynamicMeasure
    {
        /// <summary>
        /// Set by MakeDirty and cleared only in LayoutChildren; GoodMeasure reads it but leaves it
        /// set, so the next layout pass still runs.
        /// </summary>
        private bool _dirty = false;
        private SafeArea _lastSafeArea = SafeArea.Empty;
        /// <summary>
        /// Last size returned by OnGoodLayout from GoodMeasure or LayoutChildren; starting at 1x1
        /// makes the first call with any other size recompute.
        /// </summary>
        private Size _previousSize = new Size(1, 1);
        /// <summary>
        /// Size from the last layout pass; LayoutChildren also compares against it, so a measured
        /// result that happens to equal the new size does not skip laying out.
        /// </summary>
        private Size _lastLayoutSize = new Size(1, 1);

        protected EmptyTileButton()
        {
            BackgroundColor = Color.Transparent;
        }

        public bool IsRightToLeft => AppConstants.IsRightToLeft;
        protected double LayoutWidth { get; set; }
        protected double LayoutHeight { get; set; }
        /// <summary>
        /// The arguments are compared with the size last returned, not the size last requested, so
        /// the cached value is reused only when those match and the tile is not dirty.
        /// </summary>
        public Size GoodMeasure(double width, double height, MeasureConstraint measureConstraint = MeasureConstraint.Width)
        {
            if (_previousSize.Width != width || _dirty || height != _previousSize.Height)
            {
                // Read before _lastSafeArea is overwritten so the comparison sees the value from
                // the previous recompute.
                var safeAreaChanged = !AppConstants.Compare(_lastSafeArea, SafeArea);
                _lastSafeArea = SafeArea;
                _previousSize = OnGoodLayout(width, height, safeAreaChanged,measureConstraint);
            }
            return _previousSize;
        }

        protected void MakeDirty()
        {
            _dirty = true;
        }


        /// <summary>
        /// SafeArea is assigned first so it already holds the new value when the base layout pass
        /// runs.
        /// </summary>
        public void Layout(Rectangle bounds, SafeArea safeArea)
        {
            SafeArea = safeArea;
            base.Layout(bounds);
        }

        public SizeRequest Measure(double widthConstraint, double heightConstraint, SafeArea safeArea)
        {
            SafeArea = safeArea;
            return base.Measure(widthConstraint, heightConstraint);
        }

        /// <summary>
        /// Sealed so every framework measure goes through OnGoodLayout with a width constraint and
        /// no safe-area change; it neither reads nor updates the cache.
        /// </summary>
        protected sealed override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = OnGoodLayout(widthConstraint, heightConstraint, false, MeasureConstraint.Width);
            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double  x, double y, double width, double height)
        {
            // When the grandparent is a PositionListView with a known width, that width replaces
            // the given one.
            if (Parent?.Parent is PositionListView listView)
            {                
                if(listView.Width > 0)
                {
                    width = listView.Width;
                }
            }
            // Stored before OnGoodLayout so GetBounds mirrors against the current width.
            LayoutWidth = width;
            LayoutHeight = height;
            if (_dirty || _previousSize.Width != width || _previousSize.Height != height || _lastLayoutSize.Width != width || _lastLayoutSize.Height != height)
            {
              _previousSize =  OnGoodLayout(width, height, true, MeasureConstraint.None);
              _lastLayoutSize = _previousSize;
              _dirty = false;
            }
        }

        protected static IGraphicsHelper GraphicsHelper = Resolver.Resolve<IGraphicsHelper>();

        protected abstract Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint);


        /// <summary>
        /// Empty and sealed, so child measure invalidations do nothing here; recomputation comes
        /// only from MakeDirty or a size change.
        /// </summary>
        protected sealed override void OnChildMeasureInvalidated()
        {
            
        }
        /// <summary>
        /// Converts layout units to pixels, e.g. 10 at density 2.5 gives 25.
        /// </summary>
        public static float ScaleDimension(double dimension)
        {
            return (float)dimension * GraphicsHelper.Density;
        }

        /// <summary>
        /// Returns the integer at or below the rounded width that is a multiple of a unit taken
        /// from the density's fraction. E.g. density 2.75 rounds to 3, the fraction is 0.25, the
        /// unit 4, and width 103.4 rounds to 103 and steps down to 100.
        /// </summary>
        protected static double CalculateEvenValue(double width)
        {
            var scaledWidth = ScaleDimension(1);
            var difference = Math.Abs(scaledWidth - Convert.ToInt32(scaledWidth));
            var unit = Convert.ToInt64(difference == 0 ? 1 : 1.0f / difference);

            // Only an integer density gives a unit of 1; raising it to 2 keeps the result even.
            if (unit == 1)
                unit += 1;

            var newWidth = width;
            while (true)
            {
                try
                {
                    newWidth = Convert.ToInt64(newWidth);
                }
                catch (OverflowException)
                {

                }

                if (newWidth % unit == 0) return newWidth;
                newWidth -= 1;
            }
        }

        /// <summary>
        /// Right-to-left mirrors inside LayoutWidth: with LayoutWidth 300, x 10 and width 50 the
        /// child lands at x 240.
        /// </summary>
        protected Rectangle GetBounds(double x, double y, double width, double height)
        {
            return IsRightToLeft
                ? new Rectangle(LayoutWidth - x - width, y, width, height)
                : new Rectangle(x, y, width, height);
        }

        protected Rectangle GetBounds(Point point, Size size)
        {
            return GetBounds(point.X, point.Y, size.Width, size.Height);
        }

        protected Rectangle GetBounds(Rectangle rect)
        {
            return GetBounds(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
