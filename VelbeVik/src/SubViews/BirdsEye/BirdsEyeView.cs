/*
 * Shows a BirdsEyeLayout inside the base class's scrolling stack on one background colour, and
 * puts back the scroll position held by the bound BirdsEyeViewModel when the view gets a new
 * width. OnBindingContextChanged caches the view model and OnSizeAllocated reads that cache; a
 * binding context of any other type casts to null and turns the restore off.
 */
using System;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.SubSections.BirdsEyeView;
using Xamarin.Forms;

namespace VelbeVik.SubViews.BirdsEye
{
    public class BirdsEyeView : BindableContextBase<BirdsEyeViewModel>
    {
        private BirdsEyeViewModel _context = null!;
        private BirdsEyeLayout _layout = null!;
        private double _previousWidth;

        public BirdsEyeView()
        {
            BackgroundColor = Colors.BackgroundColor();
        }

        protected override Color GetDefaultScrollViewBackgroundColor()
        {
            return Colors.BackgroundColor();
        }

        protected override void AddContent()
        {
            ScrollerStackBase.BackgroundColor = Colors.BackgroundColor();

            _layout = new BirdsEyeLayout();
            ScrollerStackBase.Children.Add(_layout);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _context = BindingContext as BirdsEyeViewModel;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Width changes under one unit are ignored: from 800 to 800.4 the difference 0.4 is
            // below 1.0, while 800 to 1024 passes and stores 1024.
            if (_context == null || _context.ScrollPosition == 0 || Math.Abs(_previousWidth - width) < 1.0d)
            {
                return;
            }

            _previousWidth = width;

            ScrollerBase.ScrollPosition = _context.ScrollPosition;
            ScrollerBase.ForceUpdateScrollPosition();
        }
    }
}
