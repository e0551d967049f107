/*
 * Filter criteria for webinar queries, where an empty field means no filter, and the distinct
 * option lists WebinarService builds for each filter.
 */
namespace VelbeVik.Services.Webinars
{
    public class WebinarFilterDto
    {
        public string Segment { get; set; }
        public string Date { get; set; }
        public string Language { get; set; }
    }

    public class WebinarPresentation
    {
        public System.Collections.Generic.IEnumerable<string> Dates;
        public System.Collections.Generic.IEnumerable<string> Languages;
        public System.Collections.Generic.IEnumerable<string> Segments;
    }
}
