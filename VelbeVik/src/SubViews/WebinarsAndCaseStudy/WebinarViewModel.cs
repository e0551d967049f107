/*
 * Loads every webinar from `IWebinarService` while the view model is being constructed. Each
 * webinar becomes a `WebinarViewItem` whose command opens its link through the app opener. The
 * service also derives the segment, date and language lists that fill the pickers. `FilterList`
 * turns the picker selections into a `WebinarFilterDto` and replaces the item list with the
 * filtered results.
 */
namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web;
    using VelbeVik.Services.Image;
    using VelbeVik.Services.Share;
    using VelbeVik.Services.Utilities;
    using VelbeVik.Services.Utilities.Url;
    using VelbeVik.Services.Webinars;

    public class WebinarViewModel : WebinarsAndCaseStudyBaseViewModel
    {
        private readonly IWebinarService _webinarService;
        private IEnumerable<WebinarViewItem> _webinarViewItems;

        public WebinarViewModel(IOfflineImagesService offlineImagesService, IWebinarService webinarService, IExternalAppOpener appOpener, IUrlGenerator urlGenerator)
            : base(offlineImagesService, appOpener, urlGenerator)
        {
            _webinarService = webinarService;
            // This screen uses only three pickers: segment, date and language.
            FourthPickerIsVisible = false;

            // `Wait` blocks the constructing thread until loading finishes; an exception from
            // `LoadData` surfaces here wrapped in an `AggregateException`.
            Task.Run(LoadData).Wait();
        }

        /// <summary>
        /// `FilterList` reads its picker lists; it is assigned without raising a change
        /// notification.
        /// </summary>
        public WebinarPresentation WebinarPresentation { get; set; }

        public IEnumerable<WebinarViewItem> WebinarViewItems
        {
            get => _webinarViewItems;
            private set
            {
                _webinarViewItems = value;
                RaisePropertyChanged(nameof(WebinarViewItems));
            }
        }

        public async Task LoadData()
        {
            var webinars = await _webinarService.GetAll();

            // `Select` is lazy, so each enumeration by the view runs `CreateWebinarViewItem` again
            // and produces new items and commands.
            WebinarViewItems = webinars.Select(CreateWebinarViewItem);
            // The presentation is built from the same unfiltered list, so the picker choices cover
            // all webinars.
            WebinarPresentation = _webinarService.GetPresentation(webinars);
        }

        /// <summary>
        /// Index -1 means nothing is picked and becomes an empty string. For example,
        /// `FirstPickerSelectedIndex` 2 picks the third entry of `Segments`.
        /// </summary>
        public override void FilterList()
        {
            var filter = new WebinarFilterDto()
            {
                Segment = FirstPickerSelectedIndex != -1 ? WebinarPresentation.Segments.ElementAt(FirstPickerSelectedIndex) : string.Empty,
                Date = SecondPickerSelectedIndex != -1 ? WebinarPresentation.Dates.ElementAt(SecondPickerSelectedIndex) : string.Empty,
                Language = ThirdPickerSelectedIndex != -1 ? WebinarPresentation.Languages.ElementAt(ThirdPickerSelectedIndex) : string.Empty
            };

            var webinars = _webinarService.GetAll(filter);

            WebinarViewItems = webinars.Select(CreateWebinarViewItem);
        }

        /// <summary>
        /// The link is resolved once, when the item is created, and captured by the command.
        /// </summary>
        private WebinarViewItem CreateWebinarViewItem(Webinar webinar)
        {
            // The link is HTML-decoded before the URL generator sees it, so entities such as &amp;
            // in the stored URL become real characters.
            var link = UrlGenerator.GetLink(HttpUtility.HtmlDecode(webinar.UrlLink));
            return new WebinarViewItem
            {
                Item = webinar,
                ShowCommand = new DelegateCommand(() =>
                {
                    AppOpener.OpenUri(link);
                })
            };
        }
    }
}
