/*
 * Describes one video: optional id, title, URL, thumbnail image id, language code and name, and
 * raw image bytes.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Videos
{
	[ExcludeFromCodeCoverage]
	public class VideoInfo
	{
		public int? Id { get; set; }

		public string Title { get; set; }

		public string VideoUrl { get; set; }

		public string ThumbnailImageId { get; set; }

		public string LanguageCode { get; set; }

		public string LanguageName { get; set; }

		public byte[] ImageData { get; set; }
	}
}
