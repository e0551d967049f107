/*
 * Reuses the feedback form pop-out and replaces only its header and subtitle with localized
 * report-content text.
 */
using VelbeVik.Services.Language;

namespace VelbeVik.Controls.PopOutMenu.Views
{
    public class ReportContentFormPopOutContent : FeedbackFormPopOutContent
    {
        public ReportContentFormPopOutContent()
        {
            Title = "ReportContent_Header".Localize();
            SubTitle = "ReportContent_Title".Localize();
        }
    }
}
