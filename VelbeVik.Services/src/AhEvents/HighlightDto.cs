/*
 * SQLite row and read model for one highlight. CategoryId links it to its category, and
 * GetHighlights sorts a category's highlights by ascending Order.
 */
using SQLite;
using System;

namespace VelbeVik.Services.AhEvents
{
    [Table("AhEventHighlight")]
    public class HighlightData
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public Guid CategoryId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// These ids are collected to remove the image files when the event is removed.
        /// </summary>
        public string ImageId { get; set; }
        public int Order { get; set; }
    }

    public class HighlightDto
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
        public string ImageId { get; set; }
        public Guid CategoryId { get; set; }
        public int Order { get; set; }
    }
}
