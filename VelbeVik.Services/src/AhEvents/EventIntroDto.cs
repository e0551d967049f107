/*
 * Intro section of the stored event, built by GetEventIntro; its image is referenced by an id.
 */
using System.Collections.Generic;

namespace VelbeVik.Services.AhEvents
{
    public class EventIntroDto
    {
        public string EventTitle { get; set; }
        public string EventSubTitle { get; set; }
        public string EventText { get; set; }
        public string EventDocumentsTitle { get; set; }
        public IEnumerable<string> EventDocuments { get; set; }
        public string EventImageId { get; set; }
    }
}
