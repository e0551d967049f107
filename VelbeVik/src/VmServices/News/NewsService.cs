/*
 * Loads stored news, turns it into presentation objects and keeps the current NewsCategoryContext
 * that callers read through GetNewsInfo. LoadNews reads local and other news in one unit of work,
 * deserializes them, attaches offline image paths and an optional featured video for the user's
 * language, then builds a new context, swaps it in and raises NewsListChanged. MessagingCenter
 * messages drive refreshes: a completed cache clear reloads everything, while a profile change
 * only re-filters the existing items. GetNewsInfo recomputes the two availability flags from
 * stored client settings before returning the sorted context.
 */
using VideoPresentationDto = DRAVEVIO.DRASALIN.CommunicationModel.Model.Videos.VideoInfo;
using AppConfigurationKey = DRAVEVIO.DRASALIN.Common.Enums.AppConfigKey;
namespace VelbeVik.VmServices.News
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;
    using VelbeVik.Controls.Dashboard;
    using VelbeVik.Services.Authentication;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Base.UnitOfWork;
    using VelbeVik.Services.ClientSettings;
    using VelbeVik.Services.Image;
    using VelbeVik.Services.Interfaces;
    using VelbeVik.Services.News;
    using VelbeVik.Services.StartupAndConfig;
    using VelbeVik.Services.UserProfile;
    using VelbeVik.Services.Utilities;
    using VelbeVik.Services.Utilities.Messaging;
    using Xamarin.Forms;
    using Resolver = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver;

    /// <summary>Service for news.</summary>
    public class NewsService : INewsService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IOfflineImagesService _offlineImagesService;
        private readonly INewsContentPOFactory _newsContentPoFactory;
        private readonly IAuthenticationManager _authenticationManager;
        /// <summary>
        /// Starts as an empty context without user settings so GetNewsInfo works before the first
        /// load; LoadNews replaces it wholesale.
        /// </summary>
        private NewsCategoryContext _newsInfo = new NewsCategoryContext();

        /// <summary>
        ///     Initializes a new instance of the <see cref="NewsService"/> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">The unit of work factory.</param>
        /// <param name="userCurrentSettings">The user current settings.</param>
        /// <param name="offlineImagesService">The offline images service.</param>
        /// <param name="newsContentPoFactory">The news content PO factory.</param>
        /// <param name="authenticationManager">The authentication manager.</param>
        public NewsService(
            IUnitOfWorkFactory unitOfWorkFactory,
            IUserCurrentSettings userCurrentSettings,
            IOfflineImagesService offlineImagesService,
            INewsContentPOFactory newsContentPoFactory,
            IAuthenticationManager authenticationManager)
        {
            this._unitOfWorkFactory = unitOfWorkFactory;
            this._userCurrentSettings = userCurrentSettings;
            this._offlineImagesService = offlineImagesService;
            this._newsContentPoFactory = newsContentPoFactory;
            this._authenticationManager = authenticationManager;

            // A cache clear reloads with reloadNewNewsContentSettings set to true, so a changed
            // list also updates the stored availability flags.
            MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.ClearCacheCompleted.ToString(), async sender => { await this.LoadNews(true); });
            MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.UserProfileChanged.ToString(), this.UserProfileChangedAction);
        }

        /// <inheritdoc />
        public async Task LoadNews(bool reloadNewNewsContentSettings = false)
        {
            try
            {
                using (var uow = this._unitOfWorkFactory.Create())
                {
                    var newsRepository = new NewsItemRepository(uow);
                    // Local items are fetched separately and concatenated first, so they precede
                    // the others in the base list and in NewsItems; both queries take the
                    // internal-user login state.
                    var localNews = await newsRepository.GetLocalOrdered(_authenticationManager.IsInternalUserLoggedIn);
                    var news = await newsRepository.GetWithoutLocalOrdered(_authenticationManager.IsInternalUserLoggedIn);

                    var serializer = new NewsDeserializer();
                    var localNewsDtos = serializer.Deserialize(localNews);
                    var newsDtos = serializer.Deserialize(news);
                    var newsContentDtos = localNewsDtos.Concat(newsDtos);

                    var newsContentPOs = newsContentDtos
                        .Select(newsContentDto => this._newsContentPoFactory.CreateNewsContentPO(newsContentDto))
                        .ToList();

                    // Image paths are filled before division, so NewsItems and the notification
                    // list share the same, already-filled objects.
                    this.FillNewsImages(newsContentPOs);

                    // Built on the side with user settings, so readers keep the old _newsInfo
                    // until the new one is complete and the product-group pass can check the
                    // country.
                    var temporaryNewsInfo = new NewsCategoryContext(this._userCurrentSettings);

                    // The featured video list is an app configuration keyed by the numeric value
                    // of AppConfigKey.NewsVideo as a string; a missing configuration means no
                    // video.
                    var newsVideoSetting =
                        new Repository<AppConfiguration>(uow).GetByKeyIfExists(((int)AppConfigurationKey.NewsVideo).ToString());
                    if (newsVideoSetting != null)
                    {
                        // Language codes are compared lowercased and trimmed, e.g. " EN" matches
                        // "en"; the first match wins.
                        var videoItem = this.DeserializeVideoPresentation(newsVideoSetting.Value)
                            .FirstOrDefault(vi => vi.LanguageCode.ToLower().Trim() == this._userCurrentSettings.Language.ToLower().Trim());

                        if (videoItem != null)
                        {
                            var thumbnailPath = this._offlineImagesService.GetImagePathFor(videoItem);
                            // The video is shown only when an offline thumbnail path exists; it
                            // becomes a synthetic news item with category OTHER, the current time
                            // as publication date and its URL as the single link.
                            if (!string.IsNullOrWhiteSpace(thumbnailPath))
                            {
                                temporaryNewsInfo.VideoInfo = videoItem;
                                temporaryNewsInfo.VideoThumbnailImageFile = thumbnailPath;
                                var video = this._newsContentPoFactory.CreateNewsContentPO(new NewsContentDto
                                {
                                    Title = videoItem.Title,
                                    CategoryId = "OTHER",
                                    ImageLocalPath = thumbnailPath,
                                    IsVideo = true,
                                    PublicationDate = DateTime.Now,
                                    Links = new List<DRAVEVIO.DRASALIN.CommunicationModel.Model.News.NewsLink>
                                    {
                                        new DRAVEVIO.DRASALIN.CommunicationModel.Model.News.NewsLink
                                        {
                                            Url = videoItem.VideoUrl,
                                        },
                                    },
                                });

                                // Either branch leaves the video first in the list.
                                if (newsContentPOs.Any())
                                {
                                    newsContentPOs.Insert(0, video);
                                }
                                else
                                {
                                    newsContentPOs.Add(video);
                                }
                            }
                        }
                    }

                    // Triggers the division into news and notifications using the current profile.
                    temporaryNewsInfo.BaseNewsItems = newsContentPOs;

                    // Stored flags are written only on a reload where the news list changed by id
                    // or ETag: IsNewNewsAvailable is set to False, and the notification flag only
                    // if notifications changed too. Commit runs only in this branch, the only
                    // place here that writes.
                    if (reloadNewNewsContentSettings &&
                        (!this.IsNewsItemsListEqual(this._newsInfo.NewsItems, temporaryNewsInfo.NewsItems)))
                    {
                        var settingsRepo = new ClientSettingsRepository(uow);
                        await settingsRepo.InsertOrReplace(new ClientSetting { Id = ClientSettingType.IsNewNewsAvailable, Value = bool.FalseString });

                        if (!this.IsNewsItemsListEqual(this._newsInfo.NewsNotificationItems, temporaryNewsInfo.NewsNotificationItems))
                        {
                            await settingsRepo.InsertOrReplace(new ClientSetting { Id = ClientSettingType.IsNewNewsNotificationsAvailable, Value = bool.FalseString });
                        }

                        uow.Commit();
                    }

                    // The swap happens only after every step above succeeds; an exception leaves
                    // the previous context in place and raises no event.
                    this._newsInfo = temporaryNewsInfo;
                    this.NewsListChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the news information.
        /// </summary>
        /// <returns>Instance of <see cref="NewsCategoryContext"/>.</returns>
        public NewsCategoryContext GetNewsInfo()
        {
            // Flags are recomputed on every call from stored settings and the current context,
            // then notifications are re-sorted; callers receive the shared instance, not a copy.
            this.LoadNewNewsContentSettings();
            this._newsInfo.SortNewsItems();
            return this._newsInfo;
        }

        /// <summary>
        /// Gets a value indicating whether the new news available.
        /// </summary>
        public bool IsNewNewsAvailable { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the new news notifications available.
        /// </summary>
        public bool IsNewNewsNotificationsAvailable { get; private set; }

        /// <inheritdoc />
        public event EventHandler NewsListChanged;

        /// <summary>
        /// Re-assigning the same base list re-runs the division against the newly selected profile
        /// without reading storage again.
        /// </summary>
        private void UserProfileChangedAction(IMessenger messenger)
        {
            if (this._newsInfo != null)
            {
                this._newsInfo.BaseNewsItems = this._newsInfo.GetCurrentBaseNewsItems();
            }
        }

        /// <summary>
        /// Order-insensitive comparison: counts must match and every item of the first list must
        /// have one in the second with the same NewsId and ETag. E.g. [A, B] and [B, A] are equal,
        /// but A with a new ETag is not.
        /// </summary>
        private bool IsNewsItemsListEqual(
            IList<NewsContentPO> firstList,
            IList<NewsContentPO> secondList)
        {
            if (firstList.Count != secondList.Count)
            {
                return false;
            }

            return firstList.All(newsContentPo => secondList.Any(po =>
                po.Item.NewsId == newsContentPo.Item.NewsId && po.Item.ETag == newsContentPo.Item.ETag));
        }

        private void FillNewsImages(IEnumerable<NewsContentPO> newsContent)
        {
            foreach (var newsContentPo in newsContent)
            {
                // Mutates each item in place; the offline image service decides the path.
                newsContentPo.Item.ImageLocalPath = this._offlineImagesService.GetImagePathFor(newsContentPo.Item);
            }
        }

        private IEnumerable<VideoPresentationDto> DeserializeVideoPresentation(string content)
        {
            // Each child of the root element becomes one VideoPresentationDto; missing child
            // elements leave fields null, and empty or malformed content throws from
            // XDocument.Parse.
            return XDocument.Parse(content).Elements().First().Elements().Select(xVideo =>
                new VideoPresentationDto
                {
                    LanguageCode = xVideo.Element("LanguageCode")?.Value,
                    ThumbnailImageId = xVideo.Element("ThumbnailImageId")?.Value,
                    Title = xVideo.Element("Title")?.Value,
                    VideoUrl = xVideo.Element("VideoUrl")?.Value,
                }).ToArray();
        }

        /// <summary>
        /// Opens its own unit of work from the resolver, only reads from it and never commits.
        /// </summary>
        private void LoadNewNewsContentSettings()
        {
            using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
            {
                var clientSettingsRepository = new ClientSettingsRepository(uow);

                // True when the stored value is missing or unparseable, or when it is False and
                // some news item is new; a stored True always gives false. E.g. stored "False"
                // with one IsNew item gives true.
                this.IsNewNewsAvailable = !bool.TryParse(
                                              clientSettingsRepository.Get(ClientSettingType.IsNewNewsAvailable)?.Value,
                                              out var newsAvailable) ||
                                          (!newsAvailable && this._newsInfo.NewsItems.Any(po => po.Item.IsNew));

                var notificationsAvailable = bool.TryParse(
                    clientSettingsRepository.Get(ClientSettingType.IsNewNewsNotificationsAvailable)?.Value,
                    out var newsNotificationsAvailable);

                // True only when some notification is new and the stored value is missing,
                // unparseable or False; a null notification list counts as having no new
                // notifications.
                this.IsNewNewsNotificationsAvailable = this._newsInfo.NewsNotificationItems?.Any(po => po.Item.IsNew) == true &&
                                                       (!notificationsAvailable || !newsNotificationsAvailable);
            }
        }
    }
}
