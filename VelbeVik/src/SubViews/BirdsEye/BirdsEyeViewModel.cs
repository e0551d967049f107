/*
 * Builds a category list in the constructor from the navigation tree under the root section id in
 * the user settings, and offers commands that open content. Each category takes the title and
 * content item of one child of the root element, and its SubItems are the navigation elements of
 * that child's own children, each looked up again by content key. ShowContentCommand opens a
 * NavigationElement, ShowCategoryContentCommand opens the product tied to an element's content
 * item, and SelectCategoryCommand keeps at most one selected category.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.SubSections.BirdsEyeView;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Base.GenericViewModel;

namespace VelbeVik.SubViews.BirdsEye
{
    public class BirdsEyeViewModel : ViewModelBase
    {
        private readonly INavigationElementService _navigationElementService;
        private readonly INavigator _navigator;
        private readonly IUserCurrentSettings _userCurrentSettings;

        public DelegateCommand ShowContentCommand { get; }
        public DelegateCommand SelectCategoryCommand { get; }
        public DelegateCommand ShowCategoryContentCommand { get; }

        private BevCategory? _currentSelection;

        public IEnumerable<BevCategory> Categories { get; set; }

        public BirdsEyeViewModel(INavigator navigator, IUserCurrentSettings userCurrentSettings, INavigationElementService navigationElementService)
        {
            _navigator = navigator;
            _userCurrentSettings = userCurrentSettings;
            _navigationElementService = navigationElementService;

            Categories = GetMapping();

            // Any parameter that is not a NavigationElement, null included, is ignored.
            ShowContentCommand = new DelegateCommand(async param =>
            {
                if (param is NavigationElement navigationElement)
                {
                    await _navigator.ShowView(navigationElement, true);
                }
            });

            SelectCategoryCommand = new DelegateCommand<BevCategory>(SelectCategoryAction);
            ShowCategoryContentCommand = new DelegateCommand<NavigationElement>(ShowCategoryContentAction);

        }

        /// <summary>
        /// Choosing any other category replaces the current one, so at most one category is
        /// selected at a time.
        /// </summary>
        private void SelectCategoryAction(BevCategory category)
        {
            // If already selected -> hide
            if (_currentSelection != null && _currentSelection == category)
            {
                _currentSelection = null;

                return;
            }

            _currentSelection = category;
        }

        private IEnumerable<BevCategory> GetMapping()
        {
            // The using declaration disposes the unit of work when this method returns, and a
            // missing root item gives an empty list instead of null.
            using var uow = UnitOfWorkFactory.Create();
            var categories = GetCategoriesFromNavigationTree(uow);

            return categories ?? new List<BevCategory>();
        }
        private IEnumerable<BevCategory> GetCategoriesFromNavigationTree(IUnitOfWork uow)
        {
            var rootItem = new ContentItemRepository(uow).GetBy(_userCurrentSettings.BirdsEyeNavigationRootSectionId);

            if (rootItem == null)
            {
                return null;
            }

            var el = _navigationElementService.GetForContentKey(rootItem.Key, true, false);

            // Select is lazy, so these lookups run each time Categories is enumerated rather than
            // when the constructor runs, and they go through the navigation service, not the unit
            // of work.
            return el.SubItems.Select(rch => new BevCategory
            {
                CategoryContentItem = rch.ContentItem,
                Title = rch.Title,
                SubItems = _navigationElementService
                    .GetForContentKey(rch.ContentKey, true, false)
                    .SubItems.Select(si => si.ContentKey)
                    .Select(cid => _navigationElementService.GetForContentKey(cid, true, false))
                    .ToList()
            });

        }

        /// <summary>
        /// Opens the view only when the connected product id differs from the empty string, and as
        /// an async void handler it gives its caller nothing to await.
        /// </summary>
        private async void ShowCategoryContentAction(NavigationElement item)
        {
            if(item.ContentItem.ApplicationDetails.ConnectedProductCid != string.Empty)
            {
                var navElement = _navigationElementService.GetForContentKey(item.ContentItem.ApplicationDetails.ConnectedProductCid, true, true);
                await _navigator.ShowView(navElement, true);
            }
        }
    }
}
