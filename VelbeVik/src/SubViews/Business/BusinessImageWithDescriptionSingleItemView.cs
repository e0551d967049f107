/*
 * Pairs a fit-scaled image with a paragraph view that holds a title and a description; the public
 * properties pass through to those two children. With DrawVertically set, the image is measured in
 * a half-width box above the paragraph, and the paragraph uses the full width. Otherwise the image
 * takes a quarter-width box on the left and the paragraph fills the rest. The reported height is
 * the full stack height, or the taller of the two pieces side by side.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Business.DataPreparation.Strategies;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessImageWithDescriptionSingleItemView : TileButtonBase2
    {
        private readonly FocalImageButton _image;
        private readonly BusinessParagraphView _description;

        public BusinessImageWithDescriptionSingleItemView()
        {
            _image = new FocalImageButton
            {
                ScalingMode = ScalingModeKind.Fit
            };
            _description = new BusinessParagraphView
            {
                FontSize = FontStyleProvider.FSOurBusinessStandardSubtitle
            };

            Children.Add(_image);
            Children.Add(_description);
        }

        protected override bool IsDrawable
        {
            get { return false; }
        }

        public bool DrawVertically { get; set; }

        public string ImagePath
        {
            get { return _image.ImagePath; }
            set { _image.ImagePath = value; }
        }

        public string Title
        {
            get { return _description.Title; }
            set { _description.Title = value; }
        }

        public string Description
        {
            get { return _description.LabelText; }
            set { _description.LabelText = value; }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double yTop = 0;
            if (DrawVertically)
            {
                // Example: width 400 gives a 200 box for the image. The paragraph starts below the
                // image plus two standard spaces.
                var imageMeasure = _image.GoodMeasure(width / 2, width / 2, MeasureConstraint.Width);
                _image.Layout(GetBounds(0, yTop, imageMeasure.Width, imageMeasure.Height));
                yTop += imageMeasure.Height + 2 * AppConstants.StandardSpace;
                // Measured at the full width, independent of the image size.
                var descriptionMeasure = _description.GoodMeasure(width, height, MeasureConstraint.Width);
                _description.Layout(GetBounds(0, yTop, descriptionMeasure.Width, descriptionMeasure.Height));
                yTop += descriptionMeasure.Height;
            }
            else
            {
                double xLeft = 0;
                // Example: width 400 gives a 100 box. With a 100-wide image and a standard space
                // of 8, the paragraph starts at 116 and gets 284 of width.
                var imageMeasure = _image.GoodMeasure(width / 4, width / 4, MeasureConstraint.Width);
                _image.Layout(GetBounds(xLeft, yTop, imageMeasure.Width, imageMeasure.Height));
                xLeft += imageMeasure.Width + 2 * AppConstants.StandardSpace;
                var descriptionMeasure = _description.GoodMeasure(width - xLeft, height, MeasureConstraint.Width);
                _description.Layout(GetBounds(xLeft, yTop, descriptionMeasure.Width, descriptionMeasure.Height));
                // Both pieces are top-aligned at y 0, so the height is the taller of the two.
                yTop = Math.Max(imageMeasure.Height, descriptionMeasure.Height);
            }

            return new Size(width, yTop);
        }
    }
}
