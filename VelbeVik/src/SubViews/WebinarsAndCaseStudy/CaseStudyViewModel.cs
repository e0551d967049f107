/*
 * Loads every case study from the service, wraps each one with an open-link command for the table,
 * and keeps the presentation data that supplies the picker choices. The base class calls
 * FilterList whenever one of the four picker indices changes. This class turns those indices into
 * a filter, using the presentation lists, and replaces the item list with the filtered records.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.CaseStudies;
using VelbeVik.Services.Image;
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    public class CaseStudyViewModel : WebinarsAndCaseStudyBaseViewModel
    {
        private readonly ICaseStudyService _caseStudyService;
        private IEnumerable<CaseStudyViewItem> _caseStudiesViewItems;

        public CaseStudyPresentation CaseStudyPresentation { get; set; }

        public IEnumerable<CaseStudyViewItem> CaseStudyViewItems
        {
            get => _caseStudiesViewItems;
            private set
            {
                _caseStudiesViewItems = value;
                RaisePropertyChanged(nameof(CaseStudyViewItems));
            }
        }

        public CaseStudyViewModel(IOfflineImagesService offlineImagesService, ICaseStudyService caseStudyService,
            IExternalAppOpener appOpener, IUrlGenerator urlGenerator) :
            base(offlineImagesService, appOpener: appOpener, urlGenerator: urlGenerator)
        {
            _caseStudyService = caseStudyService;
            // Turns on the fourth picker, which here maps to the Years list.
            FourthPickerIsVisible = true;
            // The constructor blocks until LoadData finishes, so CaseStudyViewItems and
            // CaseStudyPresentation are set before any picker change can run FilterList. A failure
            // in loading surfaces here, wrapped in an AggregateException.
            Task.Run(LoadData).Wait();
        }

        public async Task LoadData()
        {
            var caseStudies = (await _caseStudyService.GetAll()).ToList();
            // The Select is deferred. Each enumeration of CaseStudyViewItems calls
            // CreateCaseStudyViewItem again and yields new item and command instances over the
            // same materialized list.
            CaseStudyViewItems = caseStudies.Select(CreateCaseStudyViewItem);
            // The presentation is built from the same list, so its picker choices come from the
            // full, unfiltered set.
            CaseStudyPresentation = _caseStudyService.GetPresentation(caseStudies);
        }

        public override void FilterList()
        {
            // An index of -1 means no selection and becomes an empty string. Any other index
            // selects the entry at that position in the matching presentation list, so indices
            // must stay within those lists' bounds or ElementAt throws.
            var filterDto = new CaseStudyFilterDto
            {
                Industry = FirstPickerSelectedIndex != -1
                               ? CaseStudyPresentation.Industries.ElementAt(FirstPickerSelectedIndex)
                               : string.Empty,
                IsDigitalSolutions = SecondPickerSelectedIndex != -1
                                         ? CaseStudyPresentation.IsDigitalSolutionItems.ElementAt(SecondPickerSelectedIndex)
                                         : string.Empty,
                Country = ThirdPickerSelectedIndex != -1
                              ? CaseStudyPresentation.Countries.ElementAt(ThirdPickerSelectedIndex)
                              : string.Empty,
                Year = FourthPickerSelectedIndex != -1
                           ? CaseStudyPresentation.Years.ElementAt(FourthPickerSelectedIndex)
                           : string.Empty
            };

            var filteredCaseStudies = _caseStudyService.GetAll(filterDto);
            // Replacing the list raises PropertyChanged, so bound views refresh with the filtered
            // rows.
            CaseStudyViewItems = filteredCaseStudies.Select(CreateCaseStudyViewItem);
        }

        private CaseStudyViewItem CreateCaseStudyViewItem(CaseStudyDto caseStudyDto)
        {
            // The link is HTML-decoded and turned into a URI once, when the item is created. The
            // command captures it and opens it through the external app opener on each tap.
            var link = UrlGenerator.GetLink(System.Web.HttpUtility.HtmlDecode(caseStudyDto.UrlLink));
            return new CaseStudyViewItem
            {
                Item = caseStudyDto,
                ShowCommand = new DelegateCommand(() => { AppOpener.OpenUri(link); })
            };
        }
    }
}
