using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
	/// <summary>
	/// Inherits the space encoding of ConnectImageId and the slash stripping of ETag from
	/// ImageLocalMetaData.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class ImageUpdateData : ImageLocalMetaData
	{

		/// <summary>
		/// Subversion id of <see cref="Model.VersionItem"/> which content are the images stored to.
		/// If <see cref="ImageDataOption.OnlyPublished"/> used then only published content is used for the request.
		/// Otherwise all content is used. Warning: if there are documents in unpublished state, the link is generally unusable for older versions of the app.
		/// </summary>
		public int SubVersionId { get; set; }

		/// <summary>
		/// Size of the image (width as height)
		/// </summary>
		public int ImageSize { get; set; }
	}
}
