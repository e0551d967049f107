/*
 * HighlightCategoryData is the SQLite row for a category, keyed by Id and linked to its event
 * through EventId. HighlightCategoryDto is its read model, and GetHighlights fills its Highlights.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace VelbeVik.Services.AhEvents
{
    [Table("AhEventHighlightCategory")]
    public class HighlightCategoryData
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public Guid EventId { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
    }

    public class HighlightCategoryDto
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public ICollection<HighlightDto> Highlights { get; set; }
    }
}
