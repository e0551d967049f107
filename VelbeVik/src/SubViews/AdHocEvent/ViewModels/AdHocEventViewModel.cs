/*
 * Builds and drives navigation for an ad-hoc event section with sticky-header tabs. Instead of a
 * stored tree, it builds its own root from the event service with three tabs: overview, highlights
 * and products. The products tab holds navigation elements for the event's products. Selecting a
 * tab loads that tab's data and opens the matching view, and ShowContent opens the single-product
 * view for an element. Each opening is recorded with both the tracking service and the analytics
 * gateway, except the products tab when no product section exists.
 */
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Tracking;
using VelbeVik.SubViews.StickyHeader;
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericViewModel;
using Action = System.Action;

namespace VelbeVik.SubViews.AdHocEvent.ViewModels
{
    public sealed class AdHocEventViewModel : StickyHeaderViewModelBase
    {
        private readonly INavigationElementService _navigationElementService;
        private readonly IAhEventService _ahEventService;
        private readonly ITrackingService _trackingService;

        public AdHocEventViewModel(IAhEventService ahEventService,
            INavigationElementService navigationElementService,
            ITrackingService trackingService) : base(false, true)
        {
            _ahEventService = ahEventService;
            _navigationElementService = navigationElementService;
            _trackingService = trackingService;

            // Set before initialisation runs, so the flag is already in place while
            // InitNewViewModel executes.
            UseCustomNavigationElement = true;

            // Initialisation runs on a pool thread, and the constructor blocks until it ends. An
            // exception there surfaces from Wait as an AggregateException.
            Task.Run(InitNewViewModel).Wait();
        }

        public override string GetRootElementName()
        {
            return "ahOverview";
        }

        protected override async Task ShowContent(NavigationElement elem)
        {
            // Recorded twice: once as a tracking event and once as an analytics screen view with
            // an empty label.
            _trackingService.TrackEvent(EventsToTrack.PAGE_AHOverview.GetDescription());
            GoogleAnalyticsGateway.TrackScreen(EventsToTrack.PAGE_AHOverview.GetDescription(), string.Empty);

            CurrentNavigationLevel = NavigationLevel.Third;
            await ShowView(NavigationTypeKey.SingleProduct, elem);
        }

        protected override async Task ShowSecondLevel()
        {
            // When no tab is selected, the whole Element is shown as a product list instead.
            if (SelectedSection != null)
            {
                // Dispatches on the keys given to the tabs in CreateCustomNavigationElement. Any
                // other key shows nothing.
                switch (SelectedSection.Element.ContentItem.Key)
                {
                    case "ahOverviewContent":
                        _trackingService.TrackEvent(EventsToTrack.AHOverview_Overview.GetDescription());
                        GoogleAnalyticsGateway.TrackScreen(EventsToTrack.AHOverview_Overview.GetDescription(), "");
                        var overview = await _ahEventService.GetOverview();
                        await ShowView(NavigationTypeKey.AdHocOverview, overview);
                        break;

                    case "ahHighlights":
                        _trackingService.TrackEvent(EventsToTrack.AHOverview_Highlights.GetDescription());
                        GoogleAnalyticsGateway.TrackScreen(EventsToTrack.AHOverview_Highlights.GetDescription(), "");
                        var highlights = await _ahEventService.GetHighlights();
                        await ShowView(NavigationTypeKey.AdHocHighlights, highlights);
                        break;

                    case "ahProducts":
                        // Fetched before tracking, so a missing product section shows nothing and
                        // records no event.
                        var productSectionDto = await _ahEventService.GetProductSection();
                        if (productSectionDto == null)
                        {
                            break;
                        }
                        _trackingService.TrackEvent(EventsToTrack.AHOverview_Products.GetDescription());
                        GoogleAnalyticsGateway.TrackScreen(EventsToTrack.AHOverview_Products.GetDescription(), "");
                        // Copies the section's title, image id and text onto the selected tab's
                        // element, which becomes the products view's parameter.
                        // AdHocProductsViewModel reads these three properties back, resolving
                        // ImageUrl as an image id.
                        SelectedSection.Element.Title = productSectionDto.ProductSectionTitle;
                        SelectedSection.Element.ImageUrl = productSectionDto.ProductSectionImageId;
                        SelectedSection.Element.Description = productSectionDto.ProductSectionText;
                        await ShowView(NavigationTypeKey.AdHocProducts, SelectedSection.Element);
                        break;

                    default:
                        break;
                }
            }
            else
            {
                await ShowView(NavigationTypeKey.SingleProducts, Element);
            }
        }

        public override bool ForceHideSubsections()
        {
            return true;
        }

        /// <summary>
        /// Assembles the tab tree, with tab titles taken from the event's texts. The overview and
        /// highlights tabs have no children. The products tab holds one element per product, looked
        /// up by content id, and products without a navigation element are left out. Each tab gets
        /// the root as its parent; the product elements' parents are not set here.
        /// </summary>
        protected override async Task<NavigationElement> CreateCustomNavigationElement()
        {
            var rootContentItem = new ContentItem
            {
                Title = "AhOverview_Title",
                Type = ContentType.AhOverviewFolder
            };

            var tabsTexts = await _ahEventService.GetTabsTexts();
            if (tabsTexts != null)
            {
                var products = await _ahEventService.GetProductsAsync();
                // The query is deferred: the per-product lookups happen when it is first
                // enumerated, not on this line.
                var productElements =
                    products.Select(product => _navigationElementService.GetForContentKey(product.Cid, false, false))
                        .Where(navigationElement => navigationElement != null);

                var elements = new List<NavigationElement>
                {
                    new NavigationElement(new ContentItem { Title = tabsTexts.OverviewTabText, Key = "ahOverviewContent" }, new List<NavigationElement>()),
                    new NavigationElement(
                        new ContentItem
                        {
                            Title = tabsTexts.HighlightsTabText,
                            Key = "ahHighlights"
                        }, new List<NavigationElement>()),
                    new NavigationElement(
                        new ContentItem
                        {
                            Title = tabsTexts.ProductTabText,
                            Key = "ahProducts"
                        }, productElements)
                };

                var rootElement = new NavigationElement(rootContentItem, elements);

                foreach (var element in elements)
                {
                    element.Parent = rootElement;
                }

                return rootElement;
            }
            // Reached only when GetTabsTexts returns null. The products are not fetched in that
            // case.
            throw new Exception("AdHocEventViewModel: Cannot create custom navigation element - missing Ad-Hoc Event data.");
        }
    }
}
