/*
 * Loads an SVG icon from an embedded resource or a stream, recolours it by replacing placeholder
 * colour text according to the button kind and its enabled and hovered state, and draws it on a
 * SkiaSharp canvas. LoadSource copies the sources into memory once, at construction for streams
 * and on first ImageSize or DrawIcon for resource names. Each state and direction pair keeps its
 * own built SKSvg, rebuilt when missing or when its picture bounds differ from the last build.
 * DrawIcon scales the picture by density and the proxy scale and can overlay a centred update or
 * offline badge.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.FileSystem;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using FileMode = VelbeVik.Services.FileSystem.FileMode;

namespace VelbeVik.Controls.ControlsBase
{
    public class ImageProxy
    {
        /// <summary>
        /// Exact, case-sensitive colour text that CreateReaderCache replaces with the kind's
        /// colour.
        /// </summary>
        private const string SvgColorPlaceholder = "#0076B7";
        /// <summary>
        /// Replaced with the social-media background colour before the kind switch; the default
        /// kind then writes this literal back for disabled icons, and it stays in the text.
        /// </summary>
        private const string SvgSecondColorPlaceholder = "#AAAAAA";

        /// <summary>
        /// Assembly in which resource names are looked up.
        /// </summary>
        private static readonly Assembly Assembly = typeof(ImageProxy).GetTypeInfo().Assembly;

        private readonly string _imageName;
        private readonly bool _isSourceFromStream;
        private readonly IconButtonKinds _kind;
        private readonly string _rtlImageName;

        /// <summary>
        /// Last badge loaded; it is not cleared, so later draws rebuild its reader, though it is
        /// drawn only when a badge is requested.
        /// </summary>
        private Stream _additionalElement;
        private SKSvg _additionalElementSvgReader;
        /// <summary>
        /// In-memory copy of the main source, used for every state and recoloured per state.
        /// </summary>
        private Stream _backImageDisabled;
        private IGraphicsHelper _graphicHelper;
        /// <summary>
        /// ViewBox size of the main image, truncated to integers and multiplied by the scale in
        /// effect at that build.
        /// </summary>
        private SKSize _imageSize;
        private Stream _imageStream;
        private Stream _rtlImageStream;

        /// <summary>
        /// Set in LoadSource's finally block, so a failed load is not retried.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Picture bounds of the last reader DrawIcon built, shared by all six caches; a cached
        /// reader with different bounds is rebuilt.
        /// </summary>
        private SKRect _previousRect;
        private SKSvg _readerCacheDisabled;
        private SKSvg _readerCacheDisabledRightToLeft;
        private SKSvg _readerCacheEnabled;
        private SKSvg _readerCacheEnabledRightToLeft;
        private SKSvg _readerCacheHovered;
        private SKSvg _readerCacheHoveredRightToLeft;
        private Stream _rtlImageDisabled;

        public ImageProxy(string imageName, IconButtonKinds kind, float scale = 1) : this(imageName, null, kind, scale) {

        }

        private float _scale = 1;
        /// <summary>
        /// Only stores names and scale; resources are read lazily on first use.
        /// </summary>
        public ImageProxy(string imageName, string rtlImageName, IconButtonKinds kind,float scale = 1 )
        {
            _kind = kind;
            _imageName = imageName;
            _rtlImageName = rtlImageName;
            _scale = scale;
            InitializeServices();
        }

        /// <summary>
        /// Loads immediately, and LoadSource closes the passed streams, so callers cannot reuse
        /// them; the scale stays 1.
        /// </summary>
        public ImageProxy(Stream imageStream, Stream rtlImageStream, IconButtonKinds kind)
        {
            _isSourceFromStream = true;
            _kind = kind;
            _imageStream = imageStream;
            _rtlImageStream = rtlImageStream;

            InitializeServices();
            LoadSource();
        }

        private float Density => _graphicHelper.Density;

        /// <summary>
        /// First access triggers loading; the value comes from the enabled build LoadSource makes.
        /// </summary>
        public SKSize ImageSize
        {
            get
            {
                if (!_isLoaded)
                {
                    LoadSource();
                }

                return _imageSize;
            }
        }

        private void InitializeServices()
        {
            _graphicHelper = Resolver.Resolve<IGraphicsHelper>();
        }

        /// <summary>
        /// The delegate picks the right-to-left copy only when one was loaded and the app is
        /// right-to-left at call time.
        /// </summary>
        private Func<Stream> GetSvg()
        {
            return () =>
            {
                return _rtlImageDisabled != null
                                ? AppConstants.IsRightToLeft ? _rtlImageDisabled : _backImageDisabled
                                : _backImageDisabled;
            };
        }

        public void DrawIcon(SKCanvas canvas, bool enabled, SKPoint? translationPoint = null,bool isHovered = false, bool isAvailableOffline = false, bool isUpdated = false)
        {
            if (!_isLoaded)
            {
                LoadSource();
            }

            // Nothing is drawn when the clip is under one unit in either direction.
            if (canvas.LocalClipBounds.Width < 1 || canvas.LocalClipBounds.Height < 1)
            {
                return;
            }

            // Disabled has one cache per direction; hovered matters only when enabled.
            SKSvg reusableReadereader;
            if (AppConstants.IsRightToLeft)
            {
                reusableReadereader =  enabled ? isHovered? _readerCacheHoveredRightToLeft : _readerCacheEnabledRightToLeft : _readerCacheDisabledRightToLeft;
            }
            else
            {
                reusableReadereader = enabled ?isHovered ? _readerCacheHovered : _readerCacheEnabled : _readerCacheDisabled;
            }
           
            // Scales the picture; an explicit translation below uses Density alone.
            var density = Density * _scale;

            // Because _previousRect is shared, alternating between a main and a right-to-left
            // source with different bounds rebuilds the reader on each switch.
            if (reusableReadereader == null || !reusableReadereader.Picture.CullRect.Equals(_previousRect))
            {
                // CreateReaderCache clears the enabled and disabled left-to-right caches while
                // building, so they hold a reader only if reassigned below.
                reusableReadereader = CreateReaderCache(enabled,isHovered);
                _previousRect = reusableReadereader.Picture.CullRect;

                if (AppConstants.IsRightToLeft)
                {
                    if (enabled)
                    {
                        if (isHovered)
                        {
                            _readerCacheHoveredRightToLeft = reusableReadereader;
                        }
                        else
                        {
                            _readerCacheEnabledRightToLeft = reusableReadereader;
                        }
                      
                    }
                    else
                    {
                        _readerCacheDisabledRightToLeft = reusableReadereader;
                    }
                }
                else
                {
                    if (enabled)
                    {
                        if (isHovered)
                        {
                            _readerCacheHovered = reusableReadereader;
                        }
                        else
                        {
                            _readerCacheEnabled = reusableReadereader;
                        }

                        
                    }
                    else
                    {
                        _readerCacheDisabled = reusableReadereader;
                    }
                }
            }

            // The update badge takes precedence over the offline badge; each call reloads the
            // resource into a new memory stream.
            if (isUpdated)
            {
                _additionalElement = LoadImage("file-update-available.svg");
            }else if (isAvailableOffline)
            {
                _additionalElement = LoadImage("file-offline.svg");
            }

            if (_additionalElement != null)
            {
                // The badge is always built in its enabled colours.
                _additionalElementSvgReader = CreateReaderCache(true,isHovered, _additionalElement);
            }

            var reader = reusableReadereader;

            // Maps the cull rect to the viewBox size times density, e.g. viewBox width 24, cull
            // width 24, Density 2 and scale 1.5 give scaleX 3.
            var scaleX =  density * reader.ViewBox.Width / reader.Picture.CullRect.Width;
            var scaleY =  density *  reader.ViewBox.Height / reader.Picture.CullRect.Height;

            var matrix = SKMatrix.CreateScale(scaleX,
                scaleY);

            // An explicit point is in layout units; otherwise the picture is centred, e.g. clip
            // width 100 and a 24-wide cull rect at scale 3 give TransX 14.
            if (translationPoint != null)
            {
                matrix.TransX = translationPoint.Value.X * Density;
                matrix.TransY = translationPoint.Value.Y * Density;
            }
            else
            {
                matrix.TransX = (canvas.LocalClipBounds.Width - reader.Picture.CullRect.Width * scaleX) / 2;
                matrix.TransY = (canvas.LocalClipBounds.Height - reader.Picture.CullRect.Height * scaleY) / 2;
            }   

            canvas.DrawPicture(reader.Picture, ref matrix);

            // The badge is centred in the clip even when translationPoint placed the main icon.
            if (isUpdated | isAvailableOffline)
            {
                scaleX = density * _additionalElementSvgReader.ViewBox.Width / _additionalElementSvgReader.Picture.CullRect.Width;
                scaleY = density * _additionalElementSvgReader.ViewBox.Height / _additionalElementSvgReader.Picture.CullRect.Height;

                matrix.ScaleX = scaleX;
                matrix.ScaleY = scaleY;
                matrix.TransX = (canvas.LocalClipBounds.Width - _additionalElementSvgReader.Picture.CullRect.Width * scaleX) / 2;
                matrix.TransY = (canvas.LocalClipBounds.Height - _additionalElementSvgReader.Picture.CullRect.Height * scaleY) / 2;
                canvas.DrawPicture(_additionalElementSvgReader.Picture, ref matrix);
            }
        }

        /// <summary>
        /// Copies the sources into memory, making a right-to-left copy only when a distinct
        /// right-to-left source exists, and builds the enabled reader, which also sets the image
        /// size. Stream inputs are closed afterwards. Failures are rethrown wrapped with the source
        /// names, yet the proxy is still marked loaded.
        /// </summary>
        private void LoadSource()
        {
            try
            {         
                _backImageDisabled = _isSourceFromStream ? LoadImage(_imageStream) : LoadImage(_imageName);
                // A right-to-left stream identical to the main one counts as absent.
                if (_isSourceFromStream ? _rtlImageStream != null && _rtlImageStream != _imageStream : _rtlImageName != null)
                {
                    _rtlImageDisabled = _isSourceFromStream ? LoadImage(_rtlImageStream) : LoadImage(_rtlImageName);
                }
                _readerCacheEnabled = CreateReaderCache(true, false);

                if (_isSourceFromStream)
                {
                    _imageStream?.Close();
                    _imageStream = null;
                    _rtlImageStream?.Close();
                    _rtlImageStream = null;
                }
            }
            catch (Exception e)
            {
                throw new Exception($"Error loading image{(_isSourceFromStream ? " from stream" : null)}: {(_isSourceFromStream ? _imageStream?.ToString() : _imageName)}, {(_isSourceFromStream ? _rtlImageStream?.ToString() : _rtlImageName)}", e);
            }
            finally
            {
                _isLoaded = true;
            }
        }

        /// <summary>
        /// Reads the source as UTF-8 text, detecting byte order marks, swaps colour placeholders,
        /// rewrites the root width and height from the viewBox and parses the result; the source
        /// stays open for later rebuilds.
        /// </summary>
        private SKSvg CreateReaderCache(bool enabled, bool hovered, Stream sourceStream = null)
        {
            // Cleared on every build, badge builds included; callers reassign the cache they need.
            _readerCacheEnabled = _readerCacheDisabled = null;
            var isMainImage = sourceStream == null;
            if (sourceStream == null)
            {
                sourceStream = GetSvg()();
            }

            // Rewinds because the same in-memory source is read again for each state.
            sourceStream.Position = 0;

            using (var istream = new StreamReader(sourceStream, Encoding.UTF8, true, 4096, true))
            {
                var imageText = istream.ReadToEnd();
                imageText = imageText.Replace(SvgSecondColorPlaceholder, Colors.SocialMediaButtonBackgroundColor().ToHtmlColor());
                // Kinds with a single colour ignore enabled and hovered; RedButton uses the
                // hovered red when disabled.
                switch (_kind)
                {
                    case IconButtonKinds.LightGray:
                        imageText = imageText.Replace(SvgColorPlaceholder, Colors.LightGrayIconColor().ToHtmlColor());
                        break;
                    case IconButtonKinds.FileIconColor:
                        imageText = imageText.Replace(SvgColorPlaceholder, Colors.FileIconColor().ToHtmlColor());
                        break;
                    case IconButtonKinds.AlwaysRed:
                        imageText = imageText.Replace(SvgColorPlaceholder, Colors.RedIconColor().ToHtmlColor());
                        break;
                    case IconButtonKinds.RedButton:
                        imageText = enabled
                            ? imageText.Replace(SvgColorPlaceholder, hovered ? Colors.RedIconHoveredColor().ToHtmlColor() : Colors.RedIconColor().ToHtmlColor())
                            : imageText.Replace(SvgColorPlaceholder, Colors.RedIconHoveredColor().ToHtmlColor());
                        break;
                    case IconButtonKinds.OfferingButton:
                        imageText = imageText.Replace(SvgColorPlaceholder, enabled ? Colors.OfferingButtonIconColor().ToHtmlColor() : Colors.OfferingButtonIconDisabledColor().ToHtmlColor());
                        break;
                    case IconButtonKinds.BlackButton:
                        if (enabled)
                            imageText = imageText.Replace(SvgColorPlaceholder, hovered ? Colors.BlackIconHoveredColor().ToHtmlColor() : Colors.BlackIconColor().ToHtmlColor());
                        else
                            imageText = imageText.Replace(SvgColorPlaceholder, Colors.BlackIconDisabledColor().ToHtmlColor());
                        break;
                    case IconButtonKinds.FileIconButton:
                        if (enabled)
                            imageText = imageText.Replace(SvgColorPlaceholder, hovered ? Colors.BlackIconHoveredColor().ToHtmlColor() : Colors.FileIconDownloadedColor().ToHtmlColor());
                        else
                            imageText = imageText.Replace(SvgColorPlaceholder, Colors.FileIconNotDownloadedColor().ToHtmlColor());
                        break;
                    case IconButtonKinds.SocialButton:
                        if (enabled)
                            imageText = imageText.Replace(SvgColorPlaceholder, hovered ? Colors.SocialIconHoveredColor().ToHtmlColor() : Colors.SocialIconColor().ToHtmlColor());
                        else
                            imageText = imageText.Replace(SvgColorPlaceholder, Colors.SocialIconDisabledColor().ToHtmlColor());
                        break;
                    case IconButtonKinds.Drawer:
                        imageText = imageText.Replace(SvgColorPlaceholder, enabled ? Colors.DrawerIconColor().ToHtmlColor() : Colors.DrawerIconDisabledColor().ToHtmlColor());
                        break;
                    case IconButtonKinds.White:
                        imageText = imageText.Replace(SvgColorPlaceholder, enabled ? Colors.WhiteIconColor().ToHtmlColor() : Colors.WhiteIconDisabledColor().ToHtmlColor());
                        break;
                    // Other kinds keep the placeholder colour when enabled.
                    default:
                        if (!enabled)
                        {
                            imageText = imageText.Replace(SvgColorPlaceholder, SvgSecondColorPlaceholder);
                        }
                        break;
                }
                
                var doc = XDocument.Parse(imageText);
                if (doc.Root != null)
                {
                    // Expects four space-separated viewBox numbers and uses the last two as width
                    // and height; a missing viewBox throws.
                    var widthHeight = doc.Root.Attributes("viewBox").First().Value.Split(' ');                     
                    var size = new SKSize((int)Convert.ToDouble(widthHeight[2], CultureInfo.InvariantCulture), (int)Convert.ToDouble(widthHeight[3], CultureInfo.InvariantCulture));
                    // Width and height become the viewBox size divided by 16 in pc units, e.g.
                    // viewBox 0 0 32 24 gives 2pc by 1.5pc.
                    var width = size.Width / 16;
                    var height = size.Height / 16;
                    // Only the main image sets ImageSize, so badge builds leave it unchanged.
                    if (isMainImage)
                        _imageSize = new SKSize(size.Width * _scale, size.Height * _scale);
                    
                    var widthAttribute = doc.Root.Attribute("width");
                    var heightAttribute = doc.Root.Attribute("height");

                    if (widthAttribute == null)
                    {
                        doc.Root.Add(new XAttribute("width", width.ToString(CultureInfo.InvariantCulture) + "pc"));
                    }
                    else
                    {
                        doc.Root.SetAttributeValue("width", width.ToString(CultureInfo.InvariantCulture) + "pc");
                    }

                    if (heightAttribute == null)
                    {
                        doc.Root.Add(new XAttribute("height", height.ToString(CultureInfo.InvariantCulture) + "pc"));
                    }
                    else
                    {
                        doc.Root.SetAttributeValue("height", height.ToString(CultureInfo.InvariantCulture) + "pc");
                    }
                }

                var reader = new SKSvg();
                // The rewritten document is passed to the reader directly, without serialising it
                // back to text.
                reader.Load(doc.CreateReader(ReaderOptions.OmitDuplicateNamespaces));
                return reader;
            }
        }

        /// <summary>
        /// Copies an embedded resource into memory and disposes the resource stream; an unknown
        /// name yields a null stream, which makes the copy throw.
        /// </summary>
        private static Stream LoadImage(string imageName)
        {
            using (var stream = Assembly.GetManifestResourceStream(imageName))            
            {
                return LoadImage(stream);
            }
        }

        /// <summary>
        /// Copies from the current position into a presized memory stream rewound to the start, so
        /// the original can be disposed; the input must report its Length.
        /// </summary>
        private static Stream LoadImage(Stream imageStream)
        {
            var memoryStream = new MemoryStream((int)imageStream.Length);
            imageStream.CopyTo(memoryStream);
            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }

        public static ImageProxy FromRawText(string rawText, IconButtonKinds kind)
        {
            Stream documentStream = null;
            
            try
            {
                // Disposing in finally is possible because the stream constructor has already
                // copied and closed it.
                documentStream = GenerateStreamFromString(rawText);
                // The same stream serves as the right-to-left source too, but because it is
                // the base stream, no separate right-to-left image is loaded from it.
                return new ImageProxy(documentStream, documentStream, kind);
            }
            catch (Exception e)
            {
               throw new Exception($"Unable to load image from rawText", e);
            }
            finally
            {
                documentStream?.Dispose();
            }
        }

        /// <summary>
        /// Writes with StreamWriter's default UTF-8 encoding and rewinds; the writer is not
        /// disposed, leaving the stream open.
        /// </summary>
        private static Stream GenerateStreamFromString(string str)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(str);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        public static ImageProxy FromFile(string imageFilePath, IconButtonKinds kind)
        {
            return FromFile(imageFilePath, null, kind);
        }

        /// <summary>
        /// Opens the files through the resolved file system and passes them to the stream
        /// constructor, which copies them; both streams are disposed on success or failure, and
        /// errors are wrapped with both paths.
        /// </summary>
        public static ImageProxy FromFile(string imageFilePath, string rtlImageFilePath, IconButtonKinds kind)
        {
            Stream documentStream = null;
            Stream rtlDocumentStream = null;

            try
            {
                var fileSystem = Resolver.Resolve<IFileSystem>();
                documentStream = fileSystem.GetFile(imageFilePath, FileMode.OpenExisting, AccessType.Read);
                if (rtlImageFilePath != null)
                {
                    rtlDocumentStream = fileSystem.GetFile(rtlImageFilePath, FileMode.OpenExisting, AccessType.Read);
                }

                return new ImageProxy(documentStream, rtlDocumentStream, kind);
            }
            catch (Exception e)
            {
                throw new Exception($"Unable to load image from file {imageFilePath}, {rtlImageFilePath}", e);
            }
            finally
            {
                documentStream?.Dispose();
                rtlDocumentStream?.Dispose();
            }
        }
        /// <summary>
        /// Drops every built reader so the next draw rebuilds from the in-memory sources; the
        /// sources, badge stream and image size are kept.
        /// </summary>
        public void ClearCache()
        {
            _readerCacheDisabled = null;
            _readerCacheDisabledRightToLeft = null;
            _readerCacheEnabled = null;
            _readerCacheEnabledRightToLeft = null;
            _readerCacheHovered = null;
            _readerCacheHoveredRightToLeft = null;
            _additionalElementSvgReader = null;
        }

        /// <summary>
        /// A new value applies to later draws at once, but ImageSize changes only at the next
        /// main-image build.
        /// </summary>
        public float Scale
        {
            get => _scale;
            set
            {
                _scale = value;
            }
        }
    }
}
