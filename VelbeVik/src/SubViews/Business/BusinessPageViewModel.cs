/*
 * Prepares the data behind a single business page when it is navigated to, and restores the scroll
 * position on going back. The content item key of a navigation element does two jobs: it labels
 * the analytics action, and it is the key the factory uses to pick a preparation strategy, whose
 * Prepare result becomes Model. Both handlers finish synchronously and return completed tasks.
 */
using System.Threading.Tasks;

using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;

using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.Business.DataPreparation;
using VelbeVik.SubViews.Products;

namespace VelbeVik.SubViews.Business
{
    public class BusinessPageViewModel
        : ViewModelBase, INavigable, IBackable
    {
        private readonly IBusinessDataPreparationStrategyFactory _dataPreparationStrategyFactory;

        public BusinessModel Model { get; set; }

        public BusinessPageViewModel(IBusinessDataPreparationStrategyFactory dataPreparationStrategyFactory)
        {
            _dataPreparationStrategyFactory = dataPreparationStrategyFactory;
        }

        public Task OnNavigatedTo(object parameter)
        {
            // Any parameter that is not a NavigationElement leaves Model as it was.
            if (parameter is NavigationElement navigationElement)
            {
#pragma warning disable CS0612 // Type or member is obsolete
                GoogleAnalyticsGateway.TrackAction(Actions.OpenBusinessPageInMobileApp, "Category name: " + navigationElement.ContentItem.Key);
#pragma warning restore CS0612 // Type or member is obsolete
                // If no strategy matches the key, the null-conditional call leaves Model null
                // instead of throwing.
                Model = _dataPreparationStrategyFactory.GetStrategy(navigationElement.ContentItem.Key)?.Prepare();
            }

            return Task.FromResult(true);
        }

        public Task OnBackAsync()
        {
            this.RaiseUpdateScrollPosition();

            return Task.FromResult(true);
        }
    }
}
