/*
 * Provides the menu entries for the webinar and case-study screen. It holds two fixed entries
 * keyed "CaseStudy" and "Webinar", plus "CaseStudyChina" when the app language is Chinese.
 * `ShowCommand` switches on the selected entry's content key. Each case either navigates to a view
 * or opens a browser, then records the view with both the tracking service and Google Analytics.
 * Going back asks the view to restore its scroll position.
 */
namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using DRAVEVIO.DRASALIN.Common.Gateways;
    using DRAVEVIO.DRASALIN.Common.Helper;
    using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
    using VelbeVik.Base.GenericViewModel;
    using VelbeVik.Controls.WebinarsAndCaseStudy;
    using VelbeVik.Navigator;
    using VelbeVik.Services.ContentItem;
    using VelbeVik.Services.Language;
    using VelbeVik.Services.Navigation;
    using VelbeVik.Services.Tracking;
    using VelbeVik.Services.Utilities;

    public class WebinarsAndCaseStudyViewModel : ViewModelBase, INavigable, IBackable
    {
        /// <summary>
        /// A public field that `SetItems` replaces without a change notification;
        /// `AddCaseStudyForChina` appends to it.
        /// </summary>
        public ObservableCollection<NavigationElement> Items;
        private readonly INavigator _navigator;
        private readonly ITrackingService _trackingService;
        /// <summary>
        /// Opened in the browser for the "CaseStudyChina" entry; it is passed with `true` as the
        /// second `ShowBrowser` argument, while the default branch passes `false`.
        /// </summary>
        private const string CaseStudyChinaUrl = "https://www.vendor-stories.example/low-voltage/zh/industries/stories";

        public WebinarsAndCaseStudyViewModel(INavigator navigator, ITrackingService trackingService)
        {
            _navigator = navigator;
            _trackingService = trackingService;

            ShowCommand = new DelegateCommand<WebinarsAndCaseStudyButtonStackItem>(ShowAction);

            // Must precede `AddCaseStudyForChina`, which appends to the collection created here.
            SetItems();
            AddCaseStudyForChina();
        }

        public DelegateCommand ShowCommand { get; }

        public Task OnBackAsync()
        {
            // Lets the view restore its scroll position after returning from a sub-page.
            RaiseUpdateScrollPosition();
            return Task.FromResult(true);
        }

        public Task OnNavigatedTo(object parameter)
        {
            return Task.FromResult(true);
        }

        private void SetItems()
        {
            Items = new ObservableCollection<NavigationElement>()
            {
                new NavigationElement(new ContentItem()
                {
                    Key = "CaseStudy",
                    Title = "WebinarCaseStudy_CaseStudy".Localize()
                }),
                new NavigationElement(new ContentItem()
                {
                    Key = "Webinar",
                    Title = "WebinarCaseStudy_Webinar".Localize()
                })
            };
        }

        private void AddCaseStudyForChina()
        {
            // The language is checked once, at construction, so a later language switch does not
            // add or remove the entry.
            if (!AppConstants.InChineseLanguage)
            {
                return;
            }

            var caseStudyChinaItem = new NavigationElement(new ContentItem()
                {
                    Key = "CaseStudyChina",
                    Title = "CaseStudies_China".Localize()
                });
            Items.Add(caseStudyChinaItem);
        }

        /// <summary>
        /// Tracking runs only after the navigation await completes; async void means callers cannot
        /// observe the awaits.
        /// </summary>
        private async void ShowAction(WebinarsAndCaseStudyButtonStackItem item)
        {
            // A null item or a missing `ContentItem` yields a null key and falls through to the
            // default branch.
            switch (item?.ContentItem?.Key)
            {
                case "CaseStudyChina":
                    await _navigator.ShowBrowser(CaseStudyChinaUrl, true);
                    _trackingService.TrackEvent(EventsToTrack.CaseStudiesForChinaViewed.GetDescription());
                    GoogleAnalyticsGateway.TrackAction(Actions.CaseStudiesForChinaViewed, "");
                    break;
                case "Webinar":
                    await _navigator.ShowView(NavigationTypeKey.Webinar);
                    _trackingService.TrackEvent(EventsToTrack.WebinarsViewed.GetDescription());
                    GoogleAnalyticsGateway.TrackAction(Actions.WebinarsViewed, "");
                    break;
                case "CaseStudy":
                    await _navigator.ShowView(NavigationTypeKey.CaseStudy);
                    _trackingService.TrackEvent(EventsToTrack.CaseStudiesViewed.GetDescription());
                    GoogleAnalyticsGateway.TrackAction(Actions.CaseStudiesViewed, "");
                    break;
                // Entries with any other key open their own `ContentLink`, and nothing is tracked
                // for them.
                default:
                    await _navigator.ShowBrowser(item?.ContentLink, false);
                    break;
            }
        }
    }
}
