/*
 * Overview section of the stored event. Start and end times are nullable, so either may be absent.
 */
using System;

namespace VelbeVik.Services.AhEvents
{
    public class OverviewDto
    {
        public string OverviewTitle { get; set; }
        public string OverviewSubtitle { get; set; }
        public string OverviewText { get; set; }
        public string OverviewBannerText { get; set; }
        public string OverviewImageId { get; set; }
        public DateTime? OverviewEventStartDateTime { get; set; }
        public DateTime? OverviewEventEndDateTime { get; set; }
    }
}
