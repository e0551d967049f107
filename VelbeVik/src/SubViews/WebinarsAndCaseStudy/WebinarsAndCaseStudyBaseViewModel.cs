/*
 * Holds the state shared by the webinar and case-study view models: the services for opening links
 * and building URLs, a top image path resolved once, and four picker indices. Each index starts at
 * -1, meaning nothing selected. Setting an index to a new value calls the virtual FilterList,
 * which does nothing here; subclasses rebuild their list from the indices. Equal values are
 * ignored, so reselecting the same entry does not filter again.
 */
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Image;
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    public class WebinarsAndCaseStudyBaseViewModel : ViewModelBase, INavigable, IBackable
    {
        protected readonly IExternalAppOpener AppOpener;
        protected readonly IUrlGenerator UrlGenerator;
        private int _firstPickerSelectedIndex = -1;
        private int _fourthPickerSelectedIndex = -1;
        private int _secondPickerSelectedIndex = -1;
        private int _thirdPickerSelectedIndex = -1;

        public string TopImagePath { get; set; }

        public WebinarsAndCaseStudyBaseViewModel(IOfflineImagesService offlineImagesService,
            IExternalAppOpener appOpener, IUrlGenerator urlGenerator)
        {
            AppOpener = appOpener;
            UrlGenerator = urlGenerator;

            // The image path is looked up once at construction by a fixed image id, and later
            // changes to the offline images service are not picked up.
            TopImagePath = offlineImagesService.GetImagePathByConnectImageId("WebinarCaseStudyTopImage");
        }


        public int FirstPickerSelectedIndex
        {
            get => _firstPickerSelectedIndex;
            set
            {
                // Setting the value already held returns early and skips filtering; the other
                // three indices follow the same pattern.
                if (value == _firstPickerSelectedIndex)
                {
                    return;
                }

                _firstPickerSelectedIndex = value;
                FilterList();
            }
        }

        public int SecondPickerSelectedIndex
        {
            get => _secondPickerSelectedIndex;
            set
            {
                if (value == _secondPickerSelectedIndex)
                {
                    return;
                }

                _secondPickerSelectedIndex = value;
                FilterList();
            }
        }

        public int ThirdPickerSelectedIndex
        {
            get => _thirdPickerSelectedIndex;
            set
            {
                if (value == _thirdPickerSelectedIndex)
                {
                    return;
                }

                _thirdPickerSelectedIndex = value;
                FilterList();
            }
        }

        public int FourthPickerSelectedIndex
        {
            get => _fourthPickerSelectedIndex;
            set
            {
                if (value == _fourthPickerSelectedIndex)
                {
                    return;
                }

                _fourthPickerSelectedIndex = value;
                FilterList();
            }
        }

        /// <summary>
        /// A plain flag with no change notification, so it should be set before a view reads it;
        /// CaseStudyViewModel sets it in its constructor.
        /// </summary>
        public bool FourthPickerIsVisible { get; set; }

        public Task OnBackAsync()
        {
            // Going back asks the view to update its scroll position, and the returned task is
            // already complete.
            RaiseUpdateScrollPosition();
            return Task.FromResult(true);
        }


        public Task OnNavigatedTo(object parameter)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// The base version does nothing, so picker changes have no effect unless a subclass
        /// overrides this.
        /// </summary>
        public virtual void FilterList()
        {
        }
    }
}
