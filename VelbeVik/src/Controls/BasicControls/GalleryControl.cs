/*
 * Shows one image at a time from a bound list of gallery items. Left and right arrow buttons step
 * through the list cyclically, and a counter label shows the position. Binding an item sequence
 * copies it and shows the first image. Next and Previous move the shared position under a lock,
 * then refresh the image path, the counter and the layout. OnGoodLayout places the buttons on
 * either side of the image and the counter beneath it.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Models;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class GalleryControl : TileButtonBase2
    {
        readonly ExtendedLabel _counterLabel;
        readonly FocalImageButton _image;
        readonly IconButton _leftButton;
        /// <summary>
        /// The lock guards _currentPosition in Next and Previous; the image and counter updates
        /// that follow run outside it.
        /// </summary>
        readonly object _locker;
        readonly IconButton _rightButton;
        int _currentPosition;
        IList<GalleryItem> _galleryItems;
        
        public GalleryControl()
        {
            _locker = new object();

            // Fit mode letterboxes each image inside the space the layout gives it.
            _image = new FocalImageButton { ScalingMode = ScalingModeKind.Fit };          
            _leftButton = new IconButton { Icon = SvgImageProvider.LeftArrowIcon, Command = new DelegateCommand(Previous) };
            _rightButton = new IconButton { Icon = SvgImageProvider.RightArrowIcon, Command = new DelegateCommand(Next) };
            _counterLabel = new ExtendedLabel { FontStyle = FontStyleProvider.FSStandardSingleLine, TextColor = Colors.BaseTextColor() };

            Children.Add(_image);
            Children.Add(_leftButton);
            Children.Add(_rightButton);
            Children.Add(_counterLabel);
        }

        protected override bool IsDrawable => false;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // With no items nothing is laid out, and the control takes no space.
            if (_galleryItems == null || !_galleryItems.Any())
            {
                return new Size(0, 0);
            }

            double x = AppConstants.StandardSpace;
            // The image gets the width left after both margins and both arrow icons, and at most
            // 70% of the screen height. It is measured with the width as the constraint.
            var imageSize = _image.GoodMeasure(width - AppConstants.StandardSpace * 2 - _leftButton.Icon.ImageSize.Width - _rightButton.Icon.ImageSize.Width, AppConstants.ScreenHeight * 0.7, MeasureConstraint.Width);
            var maxWitdh = width - AppConstants.StandardSpace * 2 - _leftButton.Icon.ImageSize.Width - _rightButton.Icon.ImageSize.Width;
            // The measured width is capped to that space before the image is laid out.
            var imageWith = imageSize.Width > maxWitdh ? maxWitdh : imageSize.Width;

            // Each arrow is centred vertically on the image's measured height.
            _leftButton.Layout(GetBounds(x, imageSize.Height / 2 - _leftButton.Icon.ImageSize.Height / 2,
                _leftButton.Icon.ImageSize.Width, _leftButton.Icon.ImageSize.Height));

            x += _leftButton.Icon.ImageSize.Width + AppConstants.StandardSpace;

            _image.Layout(GetBounds(x, 0, imageWith, imageSize.Height));

            double y = imageSize.Height + AppConstants.StandardSpace;

            // The image's laid-out Width, rather than its measured width, advances x to the right
            // button.
            x += _image.Width + AppConstants.StandardSpace;

            _rightButton.Layout(GetBounds(x, imageSize.Height / 2 - _rightButton.Icon.ImageSize.Height / 2,
                _rightButton.Icon.ImageSize.Width, _rightButton.Icon.ImageSize.Height));

            // After this step x is the total row width, including the trailing spacing. It is also
            // the returned width, and the counter is centred on half of it below the image.
            x += _rightButton.Width + AppConstants.StandardSpace;
            var counterLabelSize = _counterLabel.MeasureText(width, height);
            _counterLabel.Layout(GetBounds(x / 2 - _counterLabel.Width / 2, y, counterLabelSize.Width,
                counterLabelSize.Height));

            y += counterLabelSize.Height;

            return new Size(x, y);
        }

        protected override void OnBindingContextChanged()
        {
            // A binding context that is not a GalleryItem sequence is ignored, and the current
            // items stay.
            var galleryItems = BindingContext as IEnumerable<GalleryItem>;

            if (galleryItems == null)
            {
                return;
            }

            // The sequence is copied to a list, so Count and index lookups stay fixed even if the
            // source changes later.
            _galleryItems = galleryItems.ToList();
            _currentPosition = 0;
            _image.ImagePath = _galleryItems.FirstOrDefault()?.ImagePath;
            UpdateCounterState();
        }


        public void Next()
        {
            lock (_locker)
            {
                // Example with 3 items: from position 2, Next wraps to 0, and from position 0,
                // Previous wraps to 2.
                if (IsPositionInRange(_currentPosition + 1))
                {
                    _currentPosition++;
                }
                else
                {
                    _currentPosition = 0;
                }
            }

            UpdateImage();
        }

        public void Previous()
        {
            lock (_locker)
            {
                if (IsPositionInRange(_currentPosition - 1))
                {
                    _currentPosition--;
                }
                else
                {
                    _currentPosition = _galleryItems.Count - 1;
                }
            }

            UpdateImage();
        }

        /// <summary>
        /// Valid positions are 0 through Count - 1.
        /// </summary>
        bool IsPositionInRange(int position) => !(position < 0 || position > _galleryItems.Count - 1);

        void UpdateCounterState()
        {
            _counterLabel.Text = $"{_currentPosition + 1}/{_galleryItems.Count}";

        }

        void UpdateImage()
        {
            // ElementAtOrDefault yields null past the end, which leaves ImagePath null instead of
            // throwing.
            _image.ImagePath = _galleryItems.ElementAtOrDefault(_currentPosition)?.ImagePath;
            UpdateCounterState();
            MakeDirty();
            ForceLayout();
        }
    }
}
