/*
 * Carries one news item: its texts and paragraphs, links, main image reference, publication date,
 * video links, extra images, category ids, an ETag and flags such as internal, new and
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.News
{
	[ExcludeFromCodeCoverage]
	public class NewsContentDto
	{
		public string NewsId { get; set; }
		public string Title { get; set; }
		public string Headline { get; set; }
		public string Abstract { get; set; }
		public List<Paragraph> Paragraphs { get; set; }
		public List<NewsLink> Links { get; set; }
		public string ImageId { get; set; }
		public string ImageUrl { get; set; }
		public string ImageLocalPath { get; set; }
		public bool IsInternal { get; set; }
		public bool IsNew { get; set; }
		public DateTime PublicationDate { get; set; }
		public bool IsVideo { get; set; }
		public List<NewsVideo> VideoLinks { get; set; }
		public List<NewsImage> ExtraImages { get; set; }
		public string CategoryId { get; set; }
		public bool IsNotification { get; set; }
		public string ParentCategoryId { get; set; }
		/// <summary>
		/// Falls back to CategoryId when ParentCategoryId is null, so an item with parent P and
		/// category C groups under P, and an item without a parent groups under C.
		/// </summary>
		public string NewsNotificationGroupCategoryId => ParentCategoryId ?? CategoryId;
		public bool IsFromTheLastUpdate { get; set; }
		public string ETag { get; set; }
	}
}
