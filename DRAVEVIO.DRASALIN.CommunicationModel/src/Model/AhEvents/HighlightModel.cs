/*
 * One highlight entry with title, text, link, image id and url. Order is a plain int with no
 * enforced range or uniqueness.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.AhEvents
{
    [ExcludeFromCodeCoverage]
    public class HighlightModel
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public string Url { get; set; }

        public string ImageId { get; set; }

        public string ImageUrl { get; set; }

        public int Order { get; set; }
    }
}
