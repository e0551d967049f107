/*
 * SQLite row linking a content key to a document id, both indexed, with short JSON names.
 */
using Newtonsoft.Json;
using SQLite;

namespace VelbeVik.Services.Document
{
	[Table("ContentDocumentsMap")]
	public class ContentDocumentsMap
	{
		[Indexed]
		[JsonProperty("CID")]
		public string ContentKey { get; set; }

		[Indexed]
		[JsonProperty("Did")]
		public int DocumentId { get; set; }
	}
}
