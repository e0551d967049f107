/*
 * Row type for the Webinar table; the repository filters match Segment, Date and Language exactly
 * as text.
 */
using SQLite;

namespace VelbeVik.Services.Webinars
{
    [Table("Webinar")]
    public class Webinar
    {
        public string Title { get; set; }
        public string UrlLink { get; set; }
        public string Segment { get; set; }
        public string Date { get; set; }
        public string Language { get; set; }
    }
}
