/*
 * Builds the sticky-header navigation for IA services. CreateCustomNavigationElement wraps
 * selected sub items of the "myIndustry2" element in a synthetic root; only those the content item
 * service lists as IA services are kept. ShowContent and ShowSecondLevel choose the view to open
 * by content type or by the current selection. AllElementsSection flattens the grandchildren of
 * one element into a de-duplicated, sorted list of frame sections, built on first read and cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.SubViews.Products
{
    public class IAServicesStickyHeaderViewModel : StickyHeaderViewModelBase
    {
        public IAServicesStickyHeaderViewModel() : base(true, true)
        {
        }

        /// <summary>
        /// A section listing the frames found two levels below ParentElement.
        /// </summary>
        public class AllElementsSection : Section
        {
            public NavigationElement ParentElement { get; set; }

            public override List<Section> SubSections
            {
                get
                {
                    // Returns the cached result; assigning null through the setter makes the next
                    // read rebuild it.
                    if (_subSections != null)
                    {
                        return _subSections;
                    }

                    var sections = new List<Section>();

                    // No parent yields an empty list, which is cached as well.
                    if (ParentElement == null)
                    {
                        _subSections = sections;
                        return _subSections;
                    }

                    // Sub items are filled for the parent and for each child before they are
                    // walked. Sections are created from the children's sub items through
                    // CreateSections.
                    NavigationElementService.FillSubItems(ParentElement);
                    foreach (var child in ParentElement.SubItems)
                    {
                        NavigationElementService.FillSubItems(child);

                        foreach (var list in child.SubItems.Select(CreateSections))
                        {
                            sections.AddRange(list);
                        }
                    }

                    // Duplicates by content key are removed before non-frame items are dropped.
                    // The list is then sorted by pinyin title, falling back to the plain title
                    // when that is null.
                    _subSections = sections
                        .DistinctBy(x => x.Element.ContentItem.Key)
                        .Where(x => x.Element.ContentItem.Type == ContentType.Frame)
                        .OrderBy(x => x.Element.ContentItem.TitlePinyin ?? x.Element.ContentItem.Title)
                        .ToList();

                    return _subSections;
                }
                set => _subSections = value;
            }
        }

        public override string GetRootElementName() => "myIndustry2";

        protected override async Task ShowContent(NavigationElement navigationElement)
        {
            NavigationTypeKey navigationTypeKey;

            // Frames open sticky-header content and links open the browser header. Every other
            // type, including None, opens the IA services content view.
            switch (navigationElement.ContentItem.Type)
            {
                case ContentType.Frame:
                    navigationTypeKey = NavigationTypeKey.StickyHeaderContent;
                    break;
                case ContentType.Link:
                    navigationTypeKey = NavigationTypeKey.BrowserHeader;
                    break;
                default:
                    navigationTypeKey = NavigationTypeKey.IAServicesContentView;
                    break;
            }

            await ShowView(navigationTypeKey, navigationElement);
        }

        protected override async Task ShowSecondLevel()
        {
            // With a selected section, its element goes to the content view; otherwise the current
            // Element opens the install base view.
            if (SelectedSection != null)
            {
                await ShowView(NavigationTypeKey.IAServicesContentView, SelectedSection.Element);
            }
            else
            {
                await ShowView(NavigationTypeKey.InstallBaseView, Element);
            }
        }

        protected override Task<NavigationElement> CreateCustomNavigationElement()
        {
            // The root has type None, and each service's Parent is repointed to it, replacing any
            // earlier parent.
            var contentItem = new ContentItem { Type = ContentType.None };
            var services = GetIAServices();
            var navigation = new NavigationElement(contentItem, services);

            foreach (var service in services)
            {
                service.Parent = navigation;
            }

            return Task.FromResult(navigation);
        }

        private IEnumerable<NavigationElement> GetIAServices()
        {
            // A missing root element gives an empty list. The source order of the sub items is
            // kept, and only those whose ContentKey is in the IA services key set remain.
            var services = NavigationElementService.Get(GetRootElementName())?.SubItems ?? Enumerable.Empty<NavigationElement>();
            var relevantContentForMyProfileService = Resolver.Resolve<IContentItemService>().GetIAServicesContentKeys();

            var result = new ObservableCollection<NavigationElement>();
            foreach (var service in services)
            {
                if (relevantContentForMyProfileService.Contains(service.ContentKey))
                {
                    result.Add(service);
                }
            }

            return result;
        }
    }
}
