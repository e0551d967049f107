/*
 * Describes one content entry by CID, numeric content type, sort position, parent Gid as a string,
 * title, URL, optional dates and part id.
 */
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class ContentItemDto
    {
        public string CID { get; set; }

        public int ContentTypeId { get; set; }

        public int SortOrder { get; set; }

        public string ParentGid { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }

        public DateTime? CreateDate { get; set; }

        public DateTime? ModifyDate { get; set; }

        public string DravevioDocumentPartId { get; set; }
    }
}
