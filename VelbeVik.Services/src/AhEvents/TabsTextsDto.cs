/*
 * Labels of the overview, highlights and product tabs.
 */
namespace VelbeVik.Services.AhEvents
{
    public class TabsTextsDto
    {
        public string OverviewTabText { get; set; }
        public string HighlightsTabText { get; set; }
        public string ProductTabText { get; set; }
    }
}
