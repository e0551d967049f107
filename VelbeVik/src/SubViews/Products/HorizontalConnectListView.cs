/*
 * Lets a ListView appear as a horizontal strip by rotating it a quarter turn on Android and iOS,
 * while UWP keeps it unrotated. Orientation applies the rotation, GoodMeasure swaps the measured
 * width and height to match, and Layout shifts the bounds so the rotated control lands in place.
 * ResetScrollPosition sets a flag that the next ItemAppearing event consumes to scroll back to the
 * first item.
 */
using System.Linq;
using VelbeVik.Base;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class HorizontalConnectListView: ListView, IDynamicMeasure
    {
        public HorizontalConnectListView(ListViewCachingStrategy strategy = ListViewCachingStrategy.RecycleElement) : base(strategy)
        {
            // Rows size themselves and separators are hidden, so the items appear as a bare strip.
            HasUnevenRows = true;
            BackgroundColor = Color.Transparent;
            SeparatorColor = Color.Transparent;
            SeparatorVisibility = SeparatorVisibility.None;

            ItemAppearing += OnItemAppearing;
        }

        private void OnItemAppearing(object sender, ItemVisibilityEventArgs itemVisibilityEventArgs)
        {
            // Runs once per ResetScrollPosition call. The flag is cleared even when the source is
            // empty, so no scroll happens later.
            if (_resetScrollPosition)
            {
                var firstItem = ItemsSource.Cast<object>().FirstOrDefault();
                if (firstItem != null)
                {
                    // The scroll is posted to the main thread rather than run inside the appearing
                    // callback.
                    Device.BeginInvokeOnMainThread(() => ScrollTo(firstItem, ScrollToPosition.Start, true));
                }
                _resetScrollPosition = false;
            }
        }
        public Size GoodMeasure(double width, double height, MeasureConstraint measureConstraint = MeasureConstraint.Width)
        {
            // Sizes are swapped only for a horizontal list off UWP; for example, a request of 300
            // wide by 100 high becomes 100 by 300.
            if (_orientation != ScrollOrientation.Horizontal || Device.RuntimePlatform == Device.UWP)
            {
                return new Size(width, height);
            }

            return new Size(height, width);
        }

        private ScrollOrientation _orientation = ScrollOrientation.Vertical;
        public ScrollOrientation Orientation
        {
            get => _orientation;
            set
            {
                // Only an actual change is applied. Setting Horizontal rotates by -90 degrees and
                // mirrors around X on Android and iOS, and leaves other platforms untouched.
                if (value != _orientation)
                {
                    _orientation = value;
                    if (_orientation == ScrollOrientation.Horizontal)
                    {
                        switch (Device.RuntimePlatform)
                        {
                            case Device.Android:
                                Rotation = -90;
                                RotationX = 180;
                                break;
                            case Device.iOS:
                                Rotation = -90;
                                RotationX = 180;
                                break;
                        }
                    }
                }
            }
        }

        public void Layout(Rectangle bounds)
        {
            if (Device.RuntimePlatform == Device.UWP)
            {
                base.Layout(bounds);
                return;
            }

            // Moves the origin by (H - W) / 2 and (W - H) / 2 while keeping the size, so the
            // centre lands at (X + H/2, Y + W/2). After a quarter turn about that centre, the
            // control covers H by W from the original origin. For example, W 100 and H 300 at
            // (0,0) gives origin (100, -100).
            base.Layout(new Rectangle(
                new Point(bounds.X + 0.5 * bounds.Height - 0.5 * bounds.Width,
                bounds.Y - 0.5*bounds.Height + 0.5 * bounds.Width),
                bounds.Size));
        }

        private bool _resetScrollPosition;

        public void ResetScrollPosition()
        {
            _resetScrollPosition = true;
        }
    }
}
