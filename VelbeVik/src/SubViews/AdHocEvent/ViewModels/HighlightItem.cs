/*
 * One row of the highlights list, either a category header or a single highlight. The shared
 * constructor only stores services. The highlight constructor also resolves the offline image path
 * and wires Command to track the click and open the story URL through the navigator's browser. The
 * category constructor sets only title and subtitle and leaves Command null. Type tells the view
 * which kind a row is.
 */
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using VelbeVik.Navigator;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Image;
using VelbeVik.Services.Language;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using System;

namespace VelbeVik.SubViews.AdHocEvent.ViewModels
{
    public class HighlightItem
    {
        private readonly INavigator _navigator;
        private readonly IPopupManager _popupManager;
        private readonly ITrackingService _trackingService;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IOfflineImagesService _offlineImagesService;
        /// <summary>
        /// Set only by the highlight constructor, so it is null for category rows.
        /// </summary>
        private readonly string _fullStoryAdress;

        public HighlightItem(INavigator navigator, IOfflineImagesService offlineImagesService, IPopupManager popupManager,
            ITrackingService trackingService, IUnitOfWorkFactory unitOfWorkFactory)
        {
            _navigator = navigator;
            _popupManager = popupManager;
            _trackingService = trackingService;
            _unitOfWorkFactory = unitOfWorkFactory;
            _offlineImagesService = offlineImagesService;
        }

        public HighlightItem(HighlightDto highlight, INavigator navigator, IOfflineImagesService offlineImagesService,
            IPopupManager popupManager, ITrackingService trackingService, IUnitOfWorkFactory unitOfWorkFactory) : this(navigator, offlineImagesService,
            popupManager, trackingService, unitOfWorkFactory)
        {
            Type = HighlightItemType.Item;
            Title = highlight.Title;
            Text = highlight.Text;
            _fullStoryAdress = highlight.Url;
            // Resolved once, at construction, so the image service is called for every highlight
            // when the list is built.
            ImagePath = _offlineImagesService.GetImagePathByConnectImageId(highlight.ImageId);
            Command = new DelegateCommand(ReadFullStoryAction);
        }

        public HighlightItem(HighlightCategoryDto highlightCategory, INavigator navigator, IOfflineImagesService offlineImagesService,
            IPopupManager popupManager, ITrackingService trackingService, IUnitOfWorkFactory unitOfWorkFactory) : this(navigator, offlineImagesService,
            popupManager, trackingService, unitOfWorkFactory)
        {
            Type = HighlightItemType.Category;
            Title = highlightCategory.Title;
            // Category rows use the subtitle as Text and have no image, story address or command.
            Text = highlightCategory.SubTitle;
        }

        public string Title { get; }
        public string Text { get; }
        public string ImagePath { get; }
        public DelegateCommand Command { get; }
        public HighlightItemType Type { get; }

        /// <summary>
        /// Run by the command. A null or empty address shows a localized alert instead of
        /// navigating.
        /// </summary>
        private async void ReadFullStoryAction()
        {
            if (!string.IsNullOrEmpty(_fullStoryAdress))
            {
                // Tracks the click and records the story URL as the analytics action label before
                // opening it.
                _trackingService.TrackEvent(EventsToTrack.AHHighlights_Click.GetDescription());
                GoogleAnalyticsGateway.TrackAction(Actions.PAGE_AhHighlights,
                    _fullStoryAdress);

                await _navigator.ShowBrowser(_fullStoryAdress, true);
            }
            else
            {
                await _popupManager.DisplaySimpleAlert("AdHoc_MissingReadFullStoryAdress".Localize());
            }
        }

        /// <summary>
        /// Reads the stored user id client setting and returns it as a number, or null when the
        /// value does not parse.
        /// </summary>
        protected int? GetUserId()
        {
            int? userId = null;
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var repo = new ClientSettingsRepository(unitOfWork);
                var cs = repo.Get(ClientSettingType.UserID);
                // A failed parse, for example on an empty value, leaves userId null instead of
                // throwing.
                if (int.TryParse(cs.Value, out var id))
                {
                    userId = id;
                }
            }
            return userId;
        }
    }
}
