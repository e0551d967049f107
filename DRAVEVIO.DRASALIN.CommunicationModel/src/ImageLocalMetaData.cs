using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
	[ExcludeFromCodeCoverage]
	public class ImageLocalMetaData
	{
		private string _connectImageId;
		private string _etag;

		/// <summary>
		/// Connect Image ID such as "ABE16950A4FC7616BA43B58541E2AFF2C9ADF8F5"
		/// </summary>
		public string ConnectImageId
		{
			get => _connectImageId;
			// Spaces become "%20" on every assignment, JSON deserialisation included, so "A B" is
			// stored as "A%20B"; null stays null.
			set => _connectImageId = value?.Replace(" ", "%20");
		}

		/// <summary>
		/// e.g. c7eca4b98b90f9d5e66d00a684854ede
		/// An ETag from the database may hold a slash, e.g. c7eca4b98b90f9d5e66d00a684854ede/4cb, and such a value
		/// can come through the JSON cut short, e.g. c7eca4b98b90f9d5e66d00a684854ede/4; so every slash is removed.
		/// </summary>
		public string ETag
		{
			get => _etag;
			// Every slash is stripped on assignment, so "abc/4cb" is stored as "abc4cb"; compare
			// ETags only after the same stripping.
			set => _etag = value?.Replace("/", "");
		}

		public string Path { get; set; }
	}
}
