/*
 * Header tile for the services page, with a full-width image on top and a product title bar below,
 * laid out by hand in OnGoodLayout. Setting Title or ImageFileName updates the child controls. A
 * new image, or a width change of more than one unit, calls MakeDirty.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class MyServicesHeader : TileButtonBase2
    {
        private readonly ProductTitleBar _titleBar;
        private readonly FocalImageButton _image;
        private double _previousWidth;
        public MyServicesHeader()
        {
            BackgroundColor = Colors.ControlsBackgroundColor();
            _titleBar = new ProductTitleBar(true);

            _image = new FocalImageButton()
            {
                ScalingMode = ScalingModeKind.Fill
            };
            Children.Add(_titleBar);
            Children.Add(_image);
        }

        protected override bool IsDrawable => false;

        public string Title
        {
            set
            {
                if (_titleBar != null)
                    _titleBar.Title = value;
            }
        }

        public string ImageFileName
        {
            set
            {
                // Setting the same path again returns early, so the focal point lookup and
                // MakeDirty run only on a real change.
                if (value == _image.ImagePath) 
                    return;
                var focalPoint = AppConstants.GetFocalPoint(value);
                _image.ImagePath = value;
                _image.FocalPoint = focalPoint;
                MakeDirty();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The first allocation only records the width, since the previous width is 0. Later, a
            // change from 400 to 402 calls MakeDirty, while 400 to 400.5 does not.
            if (_previousWidth > 0 && Math.Abs(_previousWidth - width) > 1)
            {
                MakeDirty();
            }
            _previousWidth = width;
            base.OnSizeAllocated(width, height);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var titleWidth = width;
            if (!AppConstants.IsSmallScreen)
            {
                // On larger screens the title gets two thirds of the width minus ContentMargin,
                // rounded. For a width of 900 that is 600 minus ContentMargin.
                titleWidth = Math.Round(width * 2.0 / 3 - AppConstants.ContentMargin);
            }
            Size titleMeasure = _titleBar.Measure(titleWidth, height).Request;
            // The image always takes the top 250 units and the title starts below it. The title is
            // pushed down by ContentMargin on larger screens, or by three StandardSpace units on
            // small ones. The returned height adds the title's measured height and is rounded.
            var totalHeight = AppConstants.IsSmallScreen ? 250.0 : 250.0 + AppConstants.ContentMargin;

            if (shouldLayout)
            {
                _image.Layout(GetBounds(0, 0, width, 250));
            }

            if (AppConstants.IsSmallScreen)
            {
                totalHeight = totalHeight + (3 * AppConstants.StandardSpace);
            }

            if (shouldLayout)
                _titleBar.Layout(GetBounds(0, totalHeight, titleMeasure.Width, titleMeasure.Height));

            totalHeight += titleMeasure.Height;

            return new Size(width, Math.Round(totalHeight));
        }
    }
}
