/*
 * Shows one news article as a vertical tile: a title bar, an optional cover image, an abstract,
 * paragraphs with inline images between them, a carousel gallery, link tiles and video thumbnail
 * tiles. The content setters (SetContent, Links, VideoLinksSource, SetImageFileName) create or
 * replace child views and mark the container dirty. OnGoodLayout then places the children from top
 * to bottom by passing a running y position through the Layout* helpers; each helper takes the
 * current y and returns the next one. The paragraph helpers share _paraLabelCounter and
 * _imageCounter, which are reset on every pass. Pooled labels are therefore used in creation
 * order, and each inline image is matched against how many labels have been placed so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using VelbeVik;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.NewsAndEvents;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Models;
using VelbeVik.Services.Download;
using VelbeVik.Services.Image;
using VelbeVik.Services.Utilities;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Navigator;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.SubViews.News
{
    public class NewsItemContainer : EmptyTileButton
    {
        /// <summary>
        /// Holds the extra images from the latest SetContent call. The next call uses this list to
        /// find and remove the old buttons, and layout uses it to choose between inline placement
        /// and the gallery.
        /// </summary>
        readonly List<NewsImage> _extraNewsImagesSource = new List<NewsImage>();
        /// <summary>
        /// When this is non-null and non-empty, it drives both the creation of thumbnail buttons
        /// and the video row layout.
        /// </summary>
        List<NewsVideo> _videoLinksSource;
        readonly FocalImageButton _fib;
        readonly List<NewsTileButton> _linkLabels = new List<NewsTileButton>();
        readonly List<FocalImageButton> _extraNewsImageButtons = new List<FocalImageButton>();
        readonly List<NewsTileButton> _videoImagesButtons = new List<NewsTileButton>();
        readonly IOfflineImagesService _offlineImageService;
        readonly Func<FontStyle> _paraTextFontSize = FontStyleProvider.FSStandard;
        /// <summary>
        /// Maps image id to size. Whenever extra images exist, LayoutImages reads this map, so
        /// SetContent assigns it in the same call that fills _extraNewsImagesSource.
        /// </summary>
        Dictionary<string, ImageSize> _extraNewsImageIdToSizeDictionary;
        readonly ProductTitleBar _titleBar;
        private const float TextLineHeight = 1.3f;
        /// <summary>
        /// Computed in OnGoodLayout and then reused by LayoutImages and LayoutGallery during the
        /// same pass.
        /// </summary>
        double _imageMarginRight;
        double _imageWidth; // only the image width
        List<NewsLink> _links = new List<NewsLink>();
        /// <summary>
        /// Keyed by the offline image id from GetOfflineImageIdForNews, not by NewsLink.ImageId
        /// itself.
        /// </summary>
        Dictionary<string, ImageSize> _newsLinksImageIdToSizeDictionary;
        /// <summary>
        /// Keyed by NewsVideo.Id. A video with no entry is skipped during layout, and a null map
        /// skips all videos.
        /// </summary>
        Dictionary<string, ImageSize> _videoImageIdToSizeDictionary = new Dictionary<string, ImageSize>();
        /// <summary>
        /// Pool of blank labels created by SetContent. Text, style and colour are assigned to them
        /// on each layout pass.
        /// </summary>
        List<ExtendedLabel> _paragraphLabels;
        ExtendedLabel _abstractLabel;
        GalleryControl _galleryControl;
        /// <summary>
        /// Starts empty, so a layout before SetContent places no paragraphs.
        /// </summary>
        Paragraph[] _paragraphs = Array.Empty<Paragraph>();
        /// <summary>
        /// Counts the paragraph labels placed so far in the current pass. LayoutImages compares it
        /// with PositionAfterParagraphId, and both title and content labels add to it.
        /// </summary>
        int _paraLabelCounter;
        int _imageCounter;
        /// <summary>
        /// 0 maps to Fill on the cover image, and any other value maps to Fit.
        /// </summary>
        int _scalingMode;

        public NewsItemContainer()
        {
            // The title bar and cover button are added first. Later setters only add or remove the
            // other children.
            _offlineImageService = Resolver.Resolve<IOfflineImagesService>();
            BackgroundColor = Colors.BackgroundColor();
            _titleBar = new ProductTitleBar(true)
            {
                Margin = () => 0,
            };
            Children.Add(_titleBar);
            _fib = new FocalImageButton() { AutomationId = "NewsCoverImage" };
            Children.Add(_fib);

            // The handler is an async lambda, so the VideoLinksSource setter returns before any
            // thumbnail download finishes; MakeDirty at the end of the reload triggers the second
            // layout.
            ReloadVideos += async (sender, arg) => { await OnReloadVideos(); };
        }

        /// <summary>
        /// Rebuilds the video thumbnail buttons. It uses the locally stored image when one exists,
        /// otherwise it downloads the thumbnail. An empty result or any exception falls back to the
        /// bundled placeholder. Only real images set IsVideo. When the list is null or empty, the
        /// existing buttons are left as they are.
        /// </summary>
        private async Task OnReloadVideos()
        {
            if (_videoLinksSource != null && _videoLinksSource.Any())
            {
                foreach (var linkImg in _videoImagesButtons)
                    Children.Remove(linkImg);
                _videoImagesButtons.Clear();
                foreach (var singleVideo in _videoLinksSource)
                {
                    string localImagePath = _offlineImageService.GetImagePathByConnectImageId(singleVideo.Id);
                    var videoLinkImage = new NewsTileButton
                    {
                        CommandParameter = singleVideo.SourceLink,
                        Command = new DelegateCommand(VideoLinkRedirectionCommand)
                    };
                    if (!string.IsNullOrEmpty(localImagePath))
                    {
                        videoLinkImage.ImagePath = localImagePath;
                        videoLinkImage.IsVideo = true;
                    }
                    // Download thumbnail from web and store it in local folder
                    else
                    {
                        try
                        {
                            string thumbPath = await Resolver.Resolve<IDownloadService>()
                                .DownloadImageFromUrl(singleVideo.ThumbnailLink, Guid.NewGuid().ToString());
                            if (!string.IsNullOrEmpty(thumbPath))
                            {
                                videoLinkImage.ImagePath = thumbPath;
                                videoLinkImage.IsVideo = true;
                            }
                            else
                                videoLinkImage.ImageResource = "VelbeVik.Resources.news_video_placeholder.jpg";
                        }
                        catch (Exception)
                        {
                            videoLinkImage.ImageResource = "VelbeVik.Resources.news_video_placeholder.jpg";
                        }
                    }
                    // LayoutVideos finds this button again by comparing CommandParameter with
                    // SourceLink, so two videos with the same link resolve to the first button.
                    _videoImagesButtons.Add(videoLinkImage);
                    Children.Add(videoLinkImage);
                }
                MakeDirty();
            }
        }

        public int ScalingMode
        {
            get => _scalingMode;
            set
            {
                _scalingMode = value;
                // Example: setting 0 fills the cover box, while setting 1 or 2 fits the image
                // inside it.
                _fib.ScalingMode = _scalingMode == 0 ? ScalingModeKind.Fill : ScalingModeKind.Fit;
                MakeDirty();
            }
        }

        public string Title
        {
            get => _titleBar.Title;
            set { _titleBar.Title = value; MakeDirty(); }
        }

        public string Subtitle
        {
            get => _titleBar.Subtitle;
            // A whitespace-only subtitle is stored as null.
            set { _titleBar.Subtitle = string.IsNullOrWhiteSpace(value) ? null : value; MakeDirty(); }
        }

        public List<NewsVideo> VideoLinksSource
        {
            get => _videoLinksSource;
            set
            {
                // Reference comparison: assigning the same list instance again after changing its
                // items does not trigger a reload.
                if (value != _videoLinksSource)
                {
                    _videoLinksSource = value;
                    ReloadVideos?.Invoke(this, null);
                }
            }
        }

        private event EventHandler ReloadVideos;

        /// <summary>
        /// Base margin plus 7.5% of the width on non-compact UWP. For example, a width of 1000
        /// gives ContentMargin + 75; on every other platform it gives just ContentMargin.
        /// </summary>
        private double CalculateContentMargin(double width) => AppConstants.ContentMargin + (!AppConstants.IsCompact && Device.RuntimePlatform == Device.UWP ? 0.075 * width : 0);

        public List<NewsLink> Links
        {
            get => _links;
            set
            {
                // Reference check. A new list removes every old link tile and creates one tile per
                // link, in list order.
                if (_links != value)
                {
                    _links = value;
                    // Clear last _links
                    foreach (NewsTileButton linkWithButton in _linkLabels)
                        Children.Remove(linkWithButton);
                    _linkLabels.Clear();

                    foreach (NewsLink singleLink in _links)
                    {
                        //each link label should have clickableimage within them so get imagepath of image equivalent to connectimage id
                        NewsTileButton linkTileBtn = new NewsTileButton
                        {
                            Text = singleLink.Title,
                            CommandParameter = singleLink.Url,
                            ImagePath = _offlineImageService.GetImagePathByConnectImageId(singleLink.ImageId),
                            Command = new DelegateCommand(VideoLinkRedirectionCommand)
                        };
                        _linkLabels.Add(linkTileBtn);
                        Children.Add(linkTileBtn);
                    }
                }
            }
        }

        /// <summary>
        /// Sets Cover image if imageFileName is not null or empty.
        /// </summary>
        /// <param name="value">File path of the image</param>
        public void SetImageFileName(string value)
        {
            // OnGoodLayout skips the whole cover block, including its spacing, when this path is
            // empty.
            _fib.ImagePath = value;
            _fib.ForceLayout();
            MakeDirty();
        }

        public void SetContent(NewsItemViewModel newsItemViewModel)
        {
            // Rebuilds the paragraph label pool, the abstract label and the extra image buttons,
            // stores the size maps, and then schedules a relayout.
            _paragraphs = newsItemViewModel.Paragraphs.ToArray();
            // One title label per paragraph plus one label per content string. For example, two
            // paragraphs with 3 and 1 strings give 2 + 4 = 6 labels.
            var totalLabelCount = _paragraphs.Length + _paragraphs.Sum(p => p.Content.Count);
            if (_paragraphLabels != null)
                foreach (var oldLabel in _paragraphLabels)
                    Children.Remove(oldLabel);
            _paragraphLabels = new List<ExtendedLabel>(totalLabelCount);
            for ( int i = 0; i< totalLabelCount; i++) {
                var paraLabel = CreateSingleNewsLabel(string.Empty, FontStyleProvider.FSStandard, Colors.GrayTextColor());
                _paragraphLabels.Add(paraLabel);
                Children.Add(paraLabel);
            }

            if (_abstractLabel != null)
            {
                Children.Remove(_abstractLabel);
                _abstractLabel = null;
            }

            if (!string.IsNullOrEmpty(newsItemViewModel.Abstract))
            {
                _abstractLabel = CreateSingleNewsLabel(newsItemViewModel.Abstract, FontStyleProvider.FSHeader, Colors.BaseTextColor());
                Children.Add(_abstractLabel);
            }

            // This must run before _extraNewsImagesSource is cleared, because the old list is what
            // locates the old buttons by image path.
            foreach (NewsImage existingImg in _extraNewsImagesSource)
            {
                string imageSource = _offlineImageService.GetImagePathByConnectImageId(existingImg.ImageId);
                var toRemove = _extraNewsImageButtons.FirstOrDefault(m => m.ImagePath == imageSource);
                Children.Remove(toRemove);
                _extraNewsImageButtons.Remove(toRemove);
            }

            _extraNewsImagesSource.Clear();
            if (newsItemViewModel.ExtraNewsImages != null && newsItemViewModel.ExtraNewsImages.Count > 0)
                _extraNewsImagesSource.AddRange(newsItemViewModel.ExtraNewsImages);

            foreach (NewsImage newImage in _extraNewsImagesSource)
            {
                string imageSource = _offlineImageService.GetImagePathByConnectImageId(newImage.ImageId);
                FocalImageButton focalImgBtn = new FocalImageButton
                {
                    ImagePath = imageSource,
                    ScalingMode = ScalingModeKind.Fit
                };

                _extraNewsImageButtons.Add(focalImgBtn);
                Children.Add(focalImgBtn);
            }
            // All three maps are replaced wholesale with whatever the view model holds.
            _extraNewsImageIdToSizeDictionary = newsItemViewModel.ExtraNewsImagesSizes;
            _newsLinksImageIdToSizeDictionary = newsItemViewModel.LinksImagesSizes;
            _videoImageIdToSizeDictionary = newsItemViewModel.NewsVideosImagesSizes;
            // Defers MakeDirty and ForceLayout to the main thread, so SetContent's own work does
            // not require the caller to be on it.
            Device.BeginInvokeOnMainThread(RefreshThisView);
        }
        
        private void RefreshThisView()
        {
            MakeDirty();
            ForceLayout();
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Layout works inside the safe area, and the returned width adds the safe-area margins
            // back.
            width -= SafeArea.HorizontalMargins;
            var y = AppConstants.ContentMargin;
            var contentMargin = CalculateContentMargin(width) + SafeArea.Left;
            _imageMarginRight = CalculateContentMargin(width) + SafeArea.Right;
            _imageWidth = width - _imageMarginRight - contentMargin;
            var fibMeasured = _fib.GoodMeasure(_imageWidth, double.PositiveInfinity, MeasureConstraint.WidthUpTo);
            var fibHeight = Math.Min(444, fibMeasured.Height); // cap image size at height = 444

            // The title width subtracts the content margin on both sides, without the safe-area
            // insets.
            var titleSize = _titleBar.GoodMeasure(width - 2 * CalculateContentMargin(width), double.PositiveInfinity, MeasureConstraint.Width);
            _titleBar.Layout(GetBounds(contentMargin, y, width - 2 * CalculateContentMargin(width), titleSize.Height));
            y += titleSize.Height;

            y += AppConstants.StandardSpace;

            // Cover image should not appear at all if the field is empty
            if (!string.IsNullOrEmpty(_fib.ImagePath))
            {
                y += AppConstants.ContentMargin;
                // The cover is drawn one StandardSpace below y, while y advances by the capped
                // image height only.
                var positionY = y + AppConstants.StandardSpace;
                _fib.Layout(GetBounds(contentMargin, positionY, _imageWidth, fibHeight));
                y += fibHeight;
            }
            // The order matters: each helper starts where the previous one ended.
            y = LayoutAbstract(y, width, contentMargin);
            y = LayoutParagraphs(y, width, height, contentMargin);
            y = LayoutGallery(y, width, height, contentMargin );
            y = LayoutLinks(contentMargin, y, width);
            y = LayoutVideos(contentMargin, y, width);

            y += AppConstants.StandardSpace * 2;
            
            // The height is at least half the width and at least the cover height. For example,
            // width 400 with content ending at y 150 returns a height of 200.
            if (y < width / 2)
                y = width / 2;
            
            if (y < fibHeight)
                y = fibHeight;
            
            return new Size(width + SafeArea.HorizontalMargins, Math.Truncate(y));
        }

        private double LayoutAbstract(double position, double width, double leftMargin)
        {
            // With no abstract, LayoutParagraphs shows the first paragraph's first content string
            // in its title label instead.
            if (_abstractLabel == null)
                return position;

            // The abstract gets two StandardSpace gaps above and below.
            position += 2 * AppConstants.StandardSpace;
            var textMeasure = _abstractLabel.MeasureText(width - 2 * CalculateContentMargin(width), double.PositiveInfinity);
            _abstractLabel.Layout(GetBounds(leftMargin, position, textMeasure.Width, textMeasure.Height));
            position += textMeasure.Height;
            position += 2 * AppConstants.StandardSpace;

            return position;
        }

        /// <summary>
        /// Position the paragraphs
        /// </summary>
        /// <param name="position"> position in y </param>
        /// <param name="width"> paragraph width </param>
        /// <param name="height"> paragraph height </param>
        /// <param name="leftMargin"> left margin </param>
        /// <returns></returns>
        private double LayoutParagraphs(double position, double width, double height, double leftMargin)
        {
            Func<FontStyle> titleStyle = FontStyleProvider.FSTitle;
            Func<FontStyle> subtitleStyle = FontStyleProvider.FSHeader;
            var textColor = Colors.BaseTextColor();
            // Both counters are reset on every pass because layout runs repeatedly and the same
            // pooled labels are relabelled each time.
            _paraLabelCounter = 0;
            _imageCounter = 0;
            bool firstParagraph = true;
            foreach (Paragraph para in _paragraphs)
            {
                position += 2 * AppConstants.StandardSpace;
                // Use this singleParaLabel as paragraph title
                var singleParaLabel = _paragraphLabels[_paraLabelCounter];
                _paraLabelCounter++;
                string paragraphTitle = string.IsNullOrEmpty(para.Subtitle) ? para.Title: para.Subtitle;

                // For example, with no abstract and first-paragraph content ["A","B"], the title
                // label shows "A" and LayoutParagraphContent shows only "B".
                singleParaLabel.Text = firstParagraph && _abstractLabel == null ? para.Content.FirstOrDefault() : paragraphTitle;
                // The title style is used when there is no subtitle. When there is a subtitle, the
                // subtitle text is shown in the header style.
                singleParaLabel.FontStyle = string.IsNullOrEmpty(para.Subtitle) ? titleStyle : subtitleStyle;
                singleParaLabel.TextColor = textColor;
                singleParaLabel.LineHeight = TextLineHeight;

                var textMeasure = singleParaLabel.MeasureText(width - 2 * CalculateContentMargin(width), double.PositiveInfinity);

                singleParaLabel.Layout(GetBounds(leftMargin, position, textMeasure.Width, textMeasure.Height));
                position += textMeasure.Height;

                position += AppConstants.StandardSpace;

                // Images positioned after this title label are placed before the paragraph's
                // content.
                position = LayoutImages(width, height, position, leftMargin);
                position = LayoutParagraphContent(para, leftMargin, width, height, position, firstParagraph);

                firstParagraph = false;
                position += AppConstants.StandardSpace;
            }
            return position;
        }

        private double LayoutParagraphContent(Paragraph para, double leftMargin, double width, double height, double position, bool firstParagraph)
        {
            // Skips the first content string only when it was already shown in the title label,
            // which happens for the first paragraph, with no abstract and more than one string.
            int paragraphStartPoint = firstParagraph && _abstractLabel == null && para.Content.Count > 1 ? 1 : 0;
            
            // Returns immediately for a paragraph with no content, without consuming any labels.
            if (para.Content.Count < paragraphStartPoint + 1)
                return position;

            foreach (string paraContent in para.Content.GetRange(paragraphStartPoint, para.Content.Count - paragraphStartPoint))
            {
                // Use this singleParaLabel as paragraph content
                var singleParaLabel = _paragraphLabels[_paraLabelCounter];
                _paraLabelCounter++;
                singleParaLabel.Text = paraContent;
                singleParaLabel.FontStyle = _paraTextFontSize;
                singleParaLabel.LineHeight = TextLineHeight;

                // Text starting with "http" becomes a tappable hypertext label. The All check
                // stops each layout pass from adding another recognizer with the same URL to this
                // reused label.
                if (paraContent.StartsWith("http") && singleParaLabel.GestureRecognizers.All(recognizer => (recognizer as TapGestureRecognizer)?.CommandParameter.ToString() != paraContent))
                {
                    singleParaLabel.TextColor = Colors.HypertextColor();
                    singleParaLabel.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new DelegateCommand(VideoLinkRedirectionCommand),
                        CommandParameter = paraContent
                    });
                }

                var textMeasure = singleParaLabel.MeasureText(width - 2 * CalculateContentMargin(width), double.PositiveInfinity);

                singleParaLabel.Layout(GetBounds(leftMargin, position, textMeasure.Width, textMeasure.Height));
                position += textMeasure.Height;

                position += 2 * AppConstants.StandardSpace;

                // After each content label, any images whose position matches the new label count
                // are placed below it.
                position = LayoutImages(width, height, position, leftMargin);
            }
            return position;
        }

        private double LayoutImages(double width, double height, double position, double leftMargin)
        {
            // Scans from _imageCounter onward. Carousel items and images without a size entry are
            // skipped. An image whose PositionAfterParagraphId is beyond the labels placed so far
            // ends the scan for now, so later calls resume from it.
            if (_extraNewsImagesSource.Any() && _imageCounter <= _extraNewsImagesSource.Count)
            {
                for (int i = _imageCounter; i < _extraNewsImagesSource.Count; i++)
                {
                    NewsImage newsImage = _extraNewsImagesSource[i];
                        // Carousel items are laid out in the gallery
                        if (!newsImage.IsCarouselItem)
                        {
                            //If NewsImage comes after the current positioned paragraph , do nothing, This will eventually be covered when the paragraph label 
                            //of that position is laid out
                            if (!_extraNewsImageIdToSizeDictionary.ContainsKey(newsImage.ImageId))
                                continue;
                            if (newsImage.PositionAfterParagraphId > _paraLabelCounter) //We received a image with wrong position, ignore
                                return position;

                            // While _paraLabelCounter is 1, images with position 0 or 1 both land
                            // after the first label.
                            if (newsImage.PositionAfterParagraphId == _paraLabelCounter || _paraLabelCounter == 1)
                            {

                                string imageSource = _offlineImageService.GetImagePathByConnectImageId(newsImage.ImageId);
                                var focalImgBtn = _extraNewsImageButtons.FirstOrDefault(m => m.ImagePath == imageSource);
                            if (focalImgBtn != null)
                                {
                                    var imageSizes = _extraNewsImageIdToSizeDictionary[newsImage.ImageId];
                                    double availableWidth = width - leftMargin - _imageMarginRight;
                                    // The requested size is clamped to the container width and
                                    // height. For example, a 1200x800 image in a 400-wide
                                    // container is measured at width 400.
                                    double displayedImgWidth = width < imageSizes.Width ? width : imageSizes.Width;
                                    double displayedImgHeight = height < imageSizes.Height ? height : imageSizes.Height;
                                    var measureSize = focalImgBtn.Measure(displayedImgWidth, displayedImgHeight);
                                    // Centres the image in the available width. For example, with
                                    // leftMargin 16, right margin 16 and width 400, the available
                                    // width is 368; a measured width of 300 gives x = 16 + 34 =
                                    // 50.
                                    focalImgBtn.Layout(GetBounds(leftMargin + (availableWidth - measureSize.Request.Width) / 2, position, measureSize.Request.Width, measureSize.Request.Height));

                                    position += measureSize.Request.Height;
                                    position += 2 * AppConstants.StandardSpace;
                                }
                                // Advances even when no button matches the path, so that image is
                                // not retried in this pass.
                                _imageCounter++;
                            }
                        }
                }
            }

            return position;
        }
        
        private double LayoutGallery(double position, double width, double height, double leftMargin)
        {
            // The gallery is built on the first layout that finds carousel items. Later passes
            // reuse it, and SetContent does not replace it.
            if (_galleryControl == null)
            {
                List<NewsImage> galleryImages = _extraNewsImagesSource.Where(i => i.IsCarouselItem).ToList();

                if (!galleryImages.Any())
                    return position;

                CreateGalleryControl(galleryImages);
            }

            position += AppConstants.StandardSpace;
            Size requestedGallerySize = _galleryControl.GoodMeasure(width - leftMargin - _imageMarginRight, height, MeasureConstraint.Width);
            // Centred on half the full width instead of being offset by leftMargin. The gallery
            // also adds a ContentMargin below it.
            _galleryControl.Layout(GetBounds(width / 2 - requestedGallerySize.Width / 2, position, requestedGallerySize.Width, requestedGallerySize.Height));
            position += AppConstants.ContentMargin + requestedGallerySize.Height;

            return position;
        }

        /// <summary>
        /// Flows video tiles left to right with StandardSpace gaps. When a tile plus leftMargin
        /// would pass the width, it wraps to a new row, moving down by the previous tile's height
        /// plus StandardSpace.
        /// </summary>
        private double LayoutVideos(double leftMargin, double position, double width)
        {
            if (_videoLinksSource == null || _videoLinksSource?.Count == 0 || _videoImageIdToSizeDictionary == null)
                return position;

            double newX = leftMargin;
            Size requestedSize = new Size(0, 0);

            foreach (NewsVideo singleVideo in _videoLinksSource)
            {
                if (!_videoImageIdToSizeDictionary.ContainsKey(singleVideo.Id))  // this is the case when the downloaded image(by connect image service) does not exist
                    continue;
                var linkImage = _videoImagesButtons?.FirstOrDefault(c => c.CommandParameter.ToString() == singleVideo.SourceLink);
                if (linkImage != null)
                {
                    var imageSize = _videoImageIdToSizeDictionary[singleVideo.Id];
                    double previousHeight = requestedSize.Height;

                    requestedSize = linkImage.Measure(imageSize.Width, imageSize.Height).Request;
                    // if next will pass out of view, move label to next line
                    if (newX + requestedSize.Width + leftMargin > width)
                    {
                        newX = leftMargin;
                        position += previousHeight + AppConstants.StandardSpace;
                    }

                    // Call layout with measured size
                    linkImage.Layout(GetBounds(newX, position, requestedSize.Width, requestedSize.Height));
                    newX += requestedSize.Width + AppConstants.StandardSpace;
                }
            }

            // Adds only the last tile's height to close the final row.
            return position + requestedSize.Height;
        }

        private double LayoutLinks(double leftMargin, double position, double width)
        {
            // A null list skips this check, fails the null test below and returns the position
            // plus zero.
            if (_links?.Count == 0)
                return position;

            double newX = leftMargin;
            Size requestedSize = new Size(0, 0);

            // True before the first tile and after each wrap, and cleared once a tile fits on its
            // row. While it is true, a wrapping tile wider than contentSpace is narrowed to
            // contentSpace.
            bool isFirstMove = true;
            double contentSpace = width - 2 * leftMargin;

            if (_links != null)
            {
                foreach (NewsLink singleLink in _links)
                {

                    //If img is downloaded for link object then only show it
                    String img = _offlineImageService.GetOfflineImageIdForNews(singleLink.ImageId);
                    // Only links whose offline image exists and has a recorded size are shown.
                    if (img != null && _newsLinksImageIdToSizeDictionary.ContainsKey(img))
                    {
                        // Matches the tile by URL and title. A tile with null Text matches any
                        // title.
                        var linkWithImgBtn = _linkLabels.FirstOrDefault(c =>
                            c.CommandParameter.ToString() == singleLink.Url && (c.Text?.Equals(singleLink.Title) ?? true));
                        if (linkWithImgBtn != null)
                        {
                            var imageSize = _newsLinksImageIdToSizeDictionary[img];
                            double previousHeight = requestedSize.Height;

                            requestedSize = linkWithImgBtn.Measure(imageSize.Width, imageSize.Height).Request;
                            // if next will pass out of view, move label to next line
                            if (newX + requestedSize.Width + leftMargin > width)
                            {
                                if (isFirstMove && contentSpace <= requestedSize.Width)
                                    requestedSize.Width = contentSpace;

                                isFirstMove = true;
                                newX = leftMargin;
                                // A wrap also happens for the very first tile when it is too wide.
                                // In that case previousHeight is 0, so the tile only moves down by
                                // StandardSpace.
                                position += previousHeight + AppConstants.StandardSpace;
                            }
                            else
                                isFirstMove = false;

                            // Call layout with measured size
                            linkWithImgBtn.Layout(GetBounds(newX, position, requestedSize.Width, requestedSize.Height));
                            newX += requestedSize.Width + AppConstants.StandardSpace;
                        }
                    }
                }
            }
            return position + requestedSize.Height;
        }

        /// <summary>
        /// Shared by video tiles, link tiles and URL paragraphs. It shows the busy state until
        /// ShowBrowser completes for the passed URL.
        /// </summary>
        private async static void VideoLinkRedirectionCommand(object videoLink)
        {
            INavigator _navigator = Resolver.Resolve<INavigator>();
            _navigator.SetIsBusy(true);
            await _navigator.ShowBrowser(videoLink.ToString(), true);
            _navigator.SetIsBusy(false);
        }

        /// <summary>
        /// This should only be used to create labels used inside paragraph.
        /// Styles shared by all should be defined here (eg. linespacing, line break mode, justification) 
        /// </summary>
        /// <param name="text"> Paragraph text </param>
        /// <param name="fontSize">Paragraph font size </param>
        /// <param name="textColor">Paragraph text color</param>
        /// <returns></returns>
        private ExtendedLabel CreateSingleNewsLabel(string text, Func<FontStyle> fontSize, Color textColor)
        {
            // Word wrap and justified text are set once here. Pooled labels are created with empty
            // text and get their text during layout.
            ExtendedLabel newLabel = new ExtendedLabel
            {
                LineHeight = TextLineHeight,
                FontStyle = fontSize,
                TextColor = textColor,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = text,
                HorizontalTextAlignment = TextAlignment.Start,
                Justify = true
            };

            return newLabel;
        }

        private void CreateGalleryControl(IEnumerable<NewsImage> images)
        {
            // Returns at once if a gallery already exists, so at most one gallery is ever added as
            // a child.
            if (_galleryControl != null)
                return;

            // A deferred LINQ projection: paths and sizes are looked up whenever the gallery
            // enumerates it. An image without a size entry gets a null ImageSize.
            IEnumerable<GalleryItem> images2 = images.Select(i => new GalleryItem()
            {
                ImagePath = _offlineImageService.GetImagePathByConnectImageId(i.ImageId),
                ImageSize = _extraNewsImageIdToSizeDictionary.ContainsKey(i.ImageId) ? _extraNewsImageIdToSizeDictionary[i.ImageId] : null
            });

            _galleryControl = new GalleryControl { BindingContext = images2 };
            Children.Add(_galleryControl);
        }
    }
}
