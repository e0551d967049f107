/*
 * Drives the sticky header of the services area, whose root is assembled by hand. It combines the
 * "installBase" and "serviceOfferings" navigation elements with a locally built lifecycle element
 * keyed "lifeCycle". The constructor empties the lifecycle section so it has no sub navigation.
 * ShowSecondLevel opens a dedicated view and records a tracking event for each of the three keys,
 * and ShowContent picks a view by content type. The keys compared here must match the keys set in
 * CreateCustomNavigationElement.
 */
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Tracking;
using VelbeVik.SubViews.StickyHeader;
using System;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Products
{
    public class MyServicesViewModel : StickyHeaderViewModelBase
    {
        private readonly ITrackingService _trackingService;
        
        public MyServicesViewModel(ITrackingService trackingService) : base(true, true)
        {
            _trackingService = trackingService;

            // This runs after the base constructor, on the Sections it built. The lifecycle
            // section loses its subsections and its element's children, so selecting it leads
            // straight to the lifecycle view.
            foreach (var section in Sections)
            {
                if (section.Element.ContentItem.Key != "lifeCycle") continue;

                section.SubSections.Clear();
                section.Element.SubItems.Clear();
            }
        }

        public override string GetRootElementName()
        {
            return "myServicesRoot";
        }
        protected override async Task ShowContent(NavigationElement elem)
        {
            // A lifecycle stage opens the services lifecycle view, a sub-stage opens its own view,
            // and anything else opens the product map.
            var key = elem.ContentItem.Type == ContentType.LifeCycleStage ? NavigationTypeKey.MyServicesLifecycle :
                      elem.ContentItem.Type == ContentType.LifeCycleSubStage ? NavigationTypeKey.MyLifeCycleSubStage :
                      NavigationTypeKey.ProductMap;
            await ShowView(key, elem);
        }

        protected override async Task ShowSecondLevel()
        {
            if (SelectedSection != null)
            {
                // Only the service offerings section is flagged as having no second navigation
                // level. A selected section whose key matches none of the three branches shows no
                // view.
                NoSecondNavigationLevel = SelectedSection.Element.ContentItem.Key == "serviceOfferings";
                if (SelectedSection.Element.ContentItem.Key == "installBase")
                {
                    _trackingService.TrackEvent(EventsToTrack.MyServicesInstallBase.GetDescription());
                    await ShowView(NavigationTypeKey.MyInstallBase, SelectedSection.Element);
                }
                else if (SelectedSection.Element.ContentItem.Key == "serviceOfferings")
                {
                    _trackingService.TrackEvent(EventsToTrack.MyServicesOfferings.GetDescription());
                    await ShowView(NavigationTypeKey.ServiceOffering, SelectedSection.Element);
                }
                else if (SelectedSection.Element.ContentItem.Key == "lifeCycle")
                {
                    _trackingService.TrackEvent(EventsToTrack.MyLifecycle.GetDescription());
                    await ShowView(NavigationTypeKey.MyLifecycle, SelectedSection.Element);
                }
            }
            else
            {
                // Without a selection the flag is reset, and the root Element goes to the services
                // content view.
                NoSecondNavigationLevel = false;
                await ShowView(NavigationTypeKey.MyServicesContent, this.Element);
            }
        }

        protected override Task<NavigationElement> CreateCustomNavigationElement()
        {
            var navigationElementService = Resolver.Resolve<INavigationElementService>();
            var rootContentItem = new ContentItem()
            {
                Title = "RootContentItem",
                Type = ContentType.Invalid
            };

            var myInstallBaseElement = navigationElementService.Get("installBase");
            var serviceOfferingsElement =
                navigationElementService.Get("serviceOfferings");
            // The lifecycle entry has no element behind it from the navigation service. Its key
            // "lifeCycle" is what the constructor and ShowSecondLevel look for.
            var lifecycleManagementElement = new NavigationElement()
            {
                Title = "LifecycleManagement_Title".Localize(),
                ContentItem = new ContentItem()
                {
                    Title = "LifecycleManagement_Title".Localize(),
                    Key = "lifeCycle"
                }
            };

            // This list sets the order of the sections. The lookups are put in as returned, and
            // the titles and Parent below are set only for those that were found.
            var subNavigationItems = new List<NavigationElement>() { myInstallBaseElement, serviceOfferingsElement, lifecycleManagementElement };

            var element = new NavigationElement(rootContentItem, subNavigationItems);
            
            if (myInstallBaseElement != null)
            {
                myInstallBaseElement.ContentItem.Title = "Install_Base_Title".Localize();
                myInstallBaseElement.Title = "Install_Base_Title".Localize();
                myInstallBaseElement.Parent = element;
            }

            if (serviceOfferingsElement != null)
            {
                serviceOfferingsElement.Parent = element;
                serviceOfferingsElement.ContentItem.Title = "Service_Offering_Title".Localize();
                serviceOfferingsElement.Title = "Service_Offering_Title".Localize();
            }
            lifecycleManagementElement.Parent = element;

            return Task.FromResult(element);
        }
    }
}
