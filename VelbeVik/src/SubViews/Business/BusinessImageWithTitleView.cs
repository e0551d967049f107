/*
 * Stacks a title, a subtitle and an image from top to bottom, with the two text lines centred over
 * the image. The image is measured first so both labels can be centred on its measured width, and
 * the three children are then placed in order with a running y offset. The public properties pass
 * straight through to the child controls.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    /// <summary>
    /// A centred title and subtitle above an image that is fitted to the width with at most half
    /// the width as height.
    /// </summary>
    public class BusinessImageWithTitleView : TileButtonBase2
    {
        private readonly FocalImageButton _image;
        private readonly ExtendedLabel _title;
        private readonly ExtendedLabel _subtitle;

        public BusinessImageWithTitleView()
        {
            _image = new FocalImageButton
            {
                ScalingMode = ScalingModeKind.Fit
            };
            _title = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSOurBusinessElementTitle
            };
            _subtitle = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSOurBusinessStandardSubtitle
            };

            Children.Add(_image);
            Children.Add(_title);
            Children.Add(_subtitle);
        }

        protected override bool IsDrawable
        {
            get { return false; }
        }

        public string ImagePath
        {
            get { return _image.ImagePath; }
            set { _image.ImagePath = value; }
        }

        public string Title
        {
            get { return _title.Text; }
            set { _title.Text = value; }
        }

        public string Subitle
        {
            get { return _subtitle.Text; }
            set { _subtitle.Text = value; }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double yTop = 0;
            // Measured before the labels because their x positions depend on its width. The height
            // bound passed is half the width, for example 200 for a width of 400.
            var imageMeasure = _image.GoodMeasure(width, width / 2, MeasureConstraint.Width);
            var titleMeasure = _title.MeasureText(width, height);
            var subtitleMeasure = _subtitle.MeasureText(width, height);
            // The texts are centred against the measured image width, not the view width.
            _title.Layout(GetBounds(imageMeasure.Width / 2 - titleMeasure.Width / 2, yTop,
                titleMeasure.Width, titleMeasure.Height));
            // Assignment rather than addition is fine here because yTop is still 0, so the
            // subtitle starts one title height plus half a standard space down.
            yTop = titleMeasure.Height + AppConstants.StandardSpace / 2;

            _subtitle.Layout(GetBounds(imageMeasure.Width / 2 - subtitleMeasure.Width / 2, yTop,
                subtitleMeasure.Width, subtitleMeasure.Height));
            yTop += subtitleMeasure.Height + AppConstants.ContentMargin;
            _image.Layout(GetBounds(0, yTop, imageMeasure.Width, imageMeasure.Height));
            yTop += imageMeasure.Height;
            // Height is the title, half a standard space, the subtitle, a content margin and the
            // image, while the width is always the full given width.
            return new Size(width, yTop);
        }
    }
}
