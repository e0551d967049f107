/*
 * Pairs one webinar with the command that opens its link, one per webinar list entry.
 */
namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    using VelbeVik.Services.Utilities;
    using VelbeVik.Services.Webinars;
    using Xamarin.Forms;

    public class WebinarViewItem
    {
        public Webinar Item { get; set; }

        public DelegateCommand ShowCommand { get; set; }
    }
}
