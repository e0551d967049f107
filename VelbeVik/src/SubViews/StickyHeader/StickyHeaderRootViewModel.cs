using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Utilities;
using System;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.StickyHeader
{
    /// <summary>
    /// The view model used on the dynamic top. This is normally created inside the VM of the dynamic content.
    /// </summary>
    public abstract class StickyHeaderRootViewModel : ViewModelBase, INavigable
    {
        /// <summary>
        /// The automation id for the view. The right side image uses it with an "_image" suffix. This is used in the end-to-end test.
        /// </summary>
        public abstract string ViewAutomationId { get; }

        /// <summary>
        /// Called when the view model is navigated to, to initialize its data.
        /// </summary>
        /// <param name="parameter">The navigation parameter.</param>
        public abstract Task OnNavigatedTo(object parameter);

        /// <summary>
        /// The title for product dynamic header.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The Sub-Title for product dynamic header.
        /// </summary>
        public string Subtitle { get; set; }

        /// <summary>
        /// The description for the product. Used when the there are no variants and the dynamic top has a description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The image url for the right side image. If this is not set/there is no bitmap, the view will show an empty image on the top.
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// True if MyProfile placeholder should be displayed with the 'Gotomyprofile' button
        /// </summary>
        public bool ShowMyProfilePlaceholder { get; set; }

        /// <summary>
        /// Command used to navigate to My Profile page
        /// </summary>
        public DelegateCommand GoToMyProfileCommand { get; protected set; }

        /// <summary>
        /// Set this if the subtitle may be longer than 1 line. If it is, it is recommended to either change font size, to use Subtitles.FSXSmall or Subtitles.FSSmall.
        /// It is also recommended to change the description font to the same as the subtitle font with this property.
        /// </summary>
        public Func<Utilities.FontStyle> SubtitleFont{ get; set; }

        /// <summary>
        /// True when the view model has been initialized with data
        /// </summary>
        public bool IsInitialized { get; protected set; }
    }
}
