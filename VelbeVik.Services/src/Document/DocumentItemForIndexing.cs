/*
 * Plain carrier of a document's title, ids and text content for indexing.
 */
namespace VelbeVik.Services.Document
{
	public class DocumentItemForIndexing
	{
		public string Title { get; set; }

		public int Id { get; set; }

		public string IdForSpotlight { get; set; }

		public string Content { get; set; }
	}
}
