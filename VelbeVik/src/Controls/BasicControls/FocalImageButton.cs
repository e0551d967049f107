/*
 * Displays one image inside a clipped tile, loaded either from a file path or from a resource, and
 * places it according to a scaling mode, the image's known pixel size and a focal point. Setting
 * ImagePath or ImageResource clears the other and swaps the image source. Setting ImageSize reruns
 * the layout at once and then notifies subscribers through the event manager. OnGoodLayout turns
 * these settings into bounds: Fit letterboxes the whole image, Fill crops it around the focal
 * point, and the centered default keeps the image unscaled and shifts it horizontally. Until
 * ImageSize is set, layout leaves the image in place.
 */
using System;
using System.IO;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.FileSystem;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class FocalImageButton : TileButtonBase2
    {
        readonly ConnectWeakEventManager _eventManager;
        readonly IFileSystem _fileSystem;
        readonly Image _image;
        Point _focalPoint;
        string _imagePath;
        string _imageResource;
        Size _imageSize;
        ScalingModeKind _scalingMode;


        public FocalImageButton()
        {
            _fileSystem = Resolver.Resolve<IFileSystem>();
            IsClippedToBounds = true;
            ClearAllViews();
            _image = new Image { Aspect = Aspect.AspectFill }; //Fit croppes the image on iPhone devices
            // This manager backs the ImageSizeChanged event, with subscriptions kept under the
            // event's name.
            _eventManager = new ConnectWeakEventManager();                        
            Children.Add(_image);
        }

        public ScalingModeKind ScalingMode
        {
            get => _scalingMode;
            set
            {
                if (value != _scalingMode)
                {
                    _scalingMode = value;
                    MakeDirty();
                }
            }
        }

        public string ImagePath
        {
            get => _imagePath;
            set
            {
                // Assigning the current path again still invalidates the layout and redraws, but
                // it keeps the existing source and raises no SourceChanged.
                if (value != _imagePath)
                {
                    _imagePath = value;
                    // Path and resource exclude each other, so clearing the resource leaves only
                    // the path for GetImageStream and other readers.
                    _imageResource = null;
                    _image.Source = ImageSourceFactory.GetImageSource(value);

                    SourceChanged?.Invoke(this, EventArgs.Empty);

                    this.InvalidateLayout();
                    MakeDirty();
                }
                else
                {
                    this.InvalidateLayout();
                    MakeDirty();
                }
            }
        }

        public string ImageResource
        {
            get => _imageResource;
            set
            {
                if (value != _imageResource)
                {
                    // The path is cleared before the stream source is set up because
                    // GetImageStream checks ImagePath first. A leftover path would be opened
                    // instead of the resource.
                    _imagePath = null;
                    _imageResource = value;
                    _image.Source = ImageSource.FromStream(GetImageStream);

                    SourceChanged?.Invoke(this, EventArgs.Empty);
                    this.InvalidateLayout();
                    MakeDirty();
                }
                else
                {
                    this.InvalidateLayout();
                    MakeDirty();
                }
            }
        }

        protected override bool IsDrawable => false;

        public Size ImageSize
        {
            get => _imageSize;
            set
            {
                if (value != _imageSize)
                {
                    _imageSize = value;

                    // Layout runs at once with the current Width and Height, so the image's bounds
                    // already match the new size when ImageSizeChanged handlers are called.
                    OnGoodLayout(Width, Height, true, MeasureConstraint.None);

                    MakeDirty();
                    this.ForceLayout();
                    // This string key must match the one used by ImageSizeChanged's add and remove
                    // accessors, or no handler is reached.
                    _eventManager.InvokeHandlers("ImageSizeChanged", value, new SizeChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Defines the point which the image should be cropped around.
        /// <note>
        /// x, y are between -0.5 and 0.5, 0.0 being the center point of the screen. If the image is smaller than the screen, it will show nothing!
        /// </note>
        /// </summary>
        public Point FocalPoint
        {
            get => _focalPoint;
            set
            {
                // Only MakeDirty is called here; the new point takes effect when OnGoodLayout next
                // runs.
                _focalPoint = value;
                MakeDirty();
            }
        }

        /// <summary>
        /// Opens an existing photo stream (offline or embedded resource)
        /// </summary>
        /// <returns>Photo stream</returns>
        public Stream GetImageStream()
        {
            // Any failure while opening returns null, so callers must handle a null stream for
            // missing or unreadable images.
            try
            {
                // A non-empty path takes precedence over the resource, and a missing file yields
                // null rather than an exception.
                if (!string.IsNullOrEmpty(ImagePath))
                {
                    if (!_fileSystem.FileExists(ImagePath))
                    {
                        return null;
                    }

                    return _fileSystem.GetFile(ImagePath, Services.FileSystem.FileMode.Open, AccessType.Read);
                }

                if (!string.IsNullOrEmpty(ImageResource))
                {
                    // The resource stream is tried first, and the resource file is the fallback
                    // when that returns null.
                    return _fileSystem.GetResourceStream(ImageResource, null) ?? _fileSystem.GetResourceFile(ImageResource);
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///     This Event is emitted just after the image source is actually assigned the image
        /// </summary>
        public event EventHandler       SourceChanged;

        public event EventHandler<SizeChangedEventArgs> ImageSizeChanged
        {
            add => _eventManager.WeakSubscribe(value, "ImageSizeChanged");
            remove => _eventManager.Unsubscribe(value, "ImageSizeChanged");
        }

        /// <summary>
        /// Calculates the size of this FocalImageButton after it was laid out
        /// </summary>
        /// <param name="width">Final width</param>
        /// <param name="height">Final height</param>
        /// <param name="shouldLayout">if true the image will be layed out</param>
        /// <param name="measureConstraint"></param>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            IsClippedToBounds = true;

            var adaptedHeight = height;

            // Without a known image size there is nothing to scale against, so the requested size
            // is returned and the image is not laid out.
            if (ImageSize.IsZero)
            {
                return new Size(width, height);
            }

            switch (_scalingMode)
            {
                case ScalingModeKind.Fit:
                    
                    // The smaller ratio wins, so the whole image fits. Example: a 300 by 200 box
                    // and a 600 by 300 image give ratios of 0.5 and about 0.667. The width-limited
                    // branch then scales the image to 300 by 150 and moves it 25 down.
                    var ratioWidth = width / ImageSize.Width;
                    var ratioHeight = height / ImageSize.Height;

                    if (ratioWidth < ratioHeight)
                    {
                        var newWidth = Math.Truncate(ImageSize.Width * ratioWidth);
                        var newHeight = Math.Truncate(ImageSize.Height * ratioWidth);

                        if (shouldLayout)
                        {
                            _image.Layout(GetBounds(Math.Truncate((width - newWidth) / 2), Math.Truncate((height - newHeight) / 2), width, newHeight));
                        }

                        // Only the width-limited branch shrinks the returned height, here to 150,
                        // so the control hugs the letterboxed image. The height-limited branch
                        // keeps the full height.
                        adaptedHeight = newHeight;
                    }
                    else
                    {
                        // Example: a 200 by 400 image in the same box gives ratios of 1.5 and 0.5,
                        // so it becomes 100 by 200 and is centred 100 in from the left.
                        var newWidth = Math.Truncate(ImageSize.Width * ratioHeight);
                        var newHeight = Math.Truncate(ImageSize.Height * ratioHeight);

                        if (shouldLayout)
                        {
                            _image.Layout(GetBounds(Math.Truncate((width - newWidth) / 2), Math.Truncate((height - newHeight) / 2), newWidth, height));
                        }
                    }

                    break;

                case ScalingModeKind.Fill:
                    // Fill covers the box and crops. An image that is relatively wider than the
                    // box is scaled to the box height and cropped on the sides. Otherwise it is
                    // scaled to the box width and cropped at the top and bottom.
                    var fillRatio = width / height;
                    var imageRatio = ImageSize.Width / ImageSize.Height;

                    if (fillRatio < imageRatio)
                    {
                        var newWidth = imageRatio * height;
                        // x is how far the image moves left, and centred cropping takes half of
                        // the overflow. Example: a 300 by 200 box and a 900 by 300 image give a
                        // ratio of 3, a scaled width of 600 and x = 150.
                        var x = (newWidth - width) / 2;
                        if (FocalPoint.X != 0)
                        {
                            // With FocalPoint.X at 0.5 the offset is 150, so x becomes 300. That
                            // is the largest allowed value, and it lines the image's right edge up
                            // with the box.
                            var xOffset = (newWidth / 2) * FocalPoint.X; // between -0.5 and 0.5
                            x += xOffset;
                            // The clamp keeps x between 0 and newWidth - width, so no empty strip
                            // appears at either side.
                            if (-x + newWidth < width)
                            {
                                x = newWidth - width;
                            }
                            else if (x < 0)
                            {
                                x = 0;
                            }
                        }

                        if (shouldLayout)
                        {
                            _image.Layout(GetBounds(Math.Truncate(-x), 0, Math.Truncate(newWidth), height));
                        }
                    }
                    else
                    {
                        // This repeats the horizontal case on the vertical axis, using
                        // FocalPoint.Y and the height scaled from the box width.
                        var newHeight = width / imageRatio;
                        var y = (newHeight - height) / 2;
                        if (FocalPoint.Y != 0)
                        {
                            var yOffset = (newHeight / 2) * FocalPoint.Y; // between -0.5 and 0.5
                            y += yOffset;
                            if (-y + newHeight < height)
                            {
                                y = newHeight - height;
                            }
                            else if (y < 0)
                            {
                                y = 0;
                            }
                        }

                        if (shouldLayout)
                        {
                            _image.Layout(GetBounds(0, Math.Truncate(-y), width, Math.Truncate(newHeight)));
                        }
                    }

                    break;
                default:
                    //Centered
                    var offsetX = (width - ImageSize.Width) / 2;
                    var offsetY = (height - ImageSize.Height) / 2;
                    var focalX = FocalPoint.X * (ImageSize.Width / 2); // between -0.5 and 0.5
                    offsetX -= focalX;
                    // If the image's right edge would fall inside the box, the offset is set so
                    // that the edge meets the box's right edge. Otherwise any positive offset is
                    // reset to 0.
                    if (offsetX + ImageSize.Width < width)
                    {
                        offsetX = -ImageSize.Width + width;
                    }
                    else if (offsetX > 0)
                    {
                        offsetX = 0;
                    }

                    if (shouldLayout)
                    {
                        _image.Layout(new Rectangle(Math.Truncate(offsetX), Math.Truncate(offsetY),
                            Math.Truncate(ImageSize.Width), Math.Truncate(ImageSize.Height)));
                    }

                    break;
            }

            // The returned width is always the given width. Only Fit's width-limited case changes
            // the height.
            return new Size(width, adaptedHeight);
        }

        /// <summary>
        /// Carries the new ImageSize to ImageSizeChanged handlers.
        /// </summary>
        public class SizeChangedEventArgs : EventArgs
        {
            public SizeChangedEventArgs(Size s)
            {
                Size = s;
            }

            public Size Size { get; set; }
        }      
    }
}
