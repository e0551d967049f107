/*
 * Drives the navigation list of the business section for one content type. Navigating with a
 * ContentType stores it and builds the view model; any other parameter returns without
 * initialising. The custom root element is built from the items supplied by a strategy chosen by
 * content type. Selecting a section shows that business, while having no selection shows the
 * businesses list for the stored type.
 */
using System.Linq;
using System.Threading.Tasks;

using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

using VelbeVik.Services.ContentItem;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.Business.DataPreparation.Factories;
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.SubViews.Business
{
    public class BusinessViewModel : StickyHeaderViewModelBase, INavigable
    {
        private ContentType _contentType;
        private readonly IBusinessNavElementsStrategyFactory _businessNavElementsStrategyFactory;

        public BusinessViewModel(IBusinessNavElementsStrategyFactory businessNavElementsStrategyFactory)
            : base(true, false)
        {
            _businessNavElementsStrategyFactory = businessNavElementsStrategyFactory;
        }

        public async Task OnNavigatedTo(object parameter)
        {
            if (parameter is ContentType contentType)
            {
                _contentType = contentType;
            }
            else
            {
                return;
            }

            await InitNewViewModel();
        }

        public override string GetRootElementName()
        {
            return "ourBusinessRoot";
        }

        protected override async Task ShowSecondLevel()
        {
            if (SelectedSection != null)
            {
                await ShowView(NavigationTypeKey.Business, SelectedSection.Element);
            }
            else
            {
                await ShowView(NavigationTypeKey.OurBusinessesList, _contentType);
            }
        }

        public override bool ForceHideSubsections()
        {
            return true;
        }

        protected override Task<NavigationElement> CreateCustomNavigationElement()
        {
            const string rootContentItemTitle = "RootContentItem";
            // A placeholder root of type Custom with a fixed title, used only as the parent of the
            // supplied items.
            var navigationElement = new ContentItem { Title = rootContentItemTitle, Type = ContentType.Custom };

            // If no strategy matches the content type, items stays null; the root is still built
            // and returned, with no children to reparent.
            var items = _businessNavElementsStrategyFactory.GetStrategy(_contentType)?.Get().ToList();

            var newRootNavigationElement = new NavigationElement(navigationElement, items);

            if (items == null)
            {
                return Task.FromResult(newRootNavigationElement);
            }

            // Each supplied item gets the new root as its parent before the root is returned.
            foreach (var item in items)
            {
                item.Parent = newRootNavigationElement;
            }

            return Task.FromResult(newRootNavigationElement);
        }

        /// <summary>
        /// Showing content needs no work here, and the method completes at once.
        /// </summary>
        protected override async Task ShowContent(NavigationElement navigationElement)
        {
            await Task.FromResult(true);
        }
    }
}
