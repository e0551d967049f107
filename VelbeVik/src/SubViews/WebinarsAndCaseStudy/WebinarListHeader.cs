/*
 * Reuses the webinar row layout as a header row, with localized column titles, no underline and a
 * distinct background.
 */
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    public class WebinarListHeader : WebinarCellButton
    {
        public WebinarListHeader()
        {
            BackgroundColor = Colors.BenefitsBackgroundColor();
            WebinarTitleLabel.Text = $" {"WebinarTitle_Table".Localize()}";
            WebinarTitleLabel.TextDecorations = TextDecorations.None;
            SegmentLabel.Text = "Webinar_Segment_Table".Localize();
            LanguageLabel.Text = "Webinar_Language_Table".Localize();
            DateLabel.Text = "Webinar_Date_Table".Localize();
        }
    }
}
