/*
 * Stack-button item holding a content item, which WebinarsAndCaseStudyButton maps to an icon, and
 * a content link string.
 */
using VelbeVik.Controls.Dashboard;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services;

namespace VelbeVik.Controls.WebinarsAndCaseStudy
{
    public class WebinarsAndCaseStudyButtonStackItem : BaseStackButtonItem
    {
        public string ContentLink { get; set; }
        public ContentItem ContentItem { get; set; }
    }
}
