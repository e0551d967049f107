/*
 * Turns the highlight categories passed in on navigation into one flat list for the highlights
 * view. Each category contributes a header item followed by one item per highlight, and all items
 * share the same navigator, image, popup, tracking and storage services. The list is built through
 * TaskManager and published by raising OnHighlightsItemsSourceChange. Until then,
 * GetHighlightsItemsSource returns an empty list.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Resources;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Image;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.AdHocEvent.ViewModels
{
    public class AdHocHighlightsViewModel : ViewModelBase, INavigable
    {
        private readonly INavigator _navigator;
        private readonly IOfflineImagesService _offlineImagesService;
        private readonly ITrackingService _trackingService;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        /// <summary>
        /// Kept from the last navigation and read by LoadHighlightsItemsSource.
        /// </summary>
        private IEnumerable<HighlightCategoryDto> _highlightsCategoryDtos;
        private IEnumerable<HighlightItem> _highlightsItemsSource;

        public AdHocHighlightsViewModel(INavigator navigator, IOfflineImagesService offlineImagesService,
            ITrackingService trackingService, IUnitOfWorkFactory unitOfWorkFactory)
        {
            _navigator = navigator;
            _offlineImagesService = offlineImagesService;
            _trackingService = trackingService;
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        public event System.EventHandler<IEnumerable<HighlightItem>> OnHighlightsItemsSourceChange;

        public Task OnNavigatedTo(object parameter)
        {
            // Any other parameter type is ignored, and the previous list stays in place.
            if (parameter is IEnumerable<HighlightCategoryDto> dtos)
            {
                _highlightsCategoryDtos = dtos;
                // The finished list is delivered through OnHighlightsItemsSourceChange once
                // TaskManager runs the build.
                TaskManager.Run(LoadHighlightsItemsSource);
            }

            return Task.FromResult(true);
        }

        private void LoadHighlightsItemsSource()
        {
            var itemsSource = new List<HighlightItem>();
            // Order example: categories A (two highlights) and B (one) give A, A1, A2, B, B1.
            foreach (var highlightCategoryDto in _highlightsCategoryDtos)
            {
                itemsSource.Add(new HighlightItem(highlightCategoryDto, _navigator, _offlineImagesService, PopupManager, _trackingService, _unitOfWorkFactory));
                itemsSource.AddRange(
                    highlightCategoryDto.Highlights.Select(highlight => new HighlightItem(highlight, _navigator, _offlineImagesService, PopupManager, _trackingService, _unitOfWorkFactory)));
            }
            _highlightsItemsSource = itemsSource;
            // The event carries the same list that the getter returns afterwards.
            this.OnHighlightsItemsSourceChange?.Invoke(this, _highlightsItemsSource);
        }

        public IEnumerable<HighlightItem> GetHighlightsItemsSource()
        {
            // Before the first build this returns a fresh empty list, never null.
            return _highlightsItemsSource ?? new List<HighlightItem>();
        }
    }
}
