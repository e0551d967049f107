/*
 * Describes one content entry: its CID, numeric content type, sort position under a parent GID,
 * title, URL, optional dates and a document part id.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model
{
	[ExcludeFromCodeCoverage]
	public class ContentItem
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
