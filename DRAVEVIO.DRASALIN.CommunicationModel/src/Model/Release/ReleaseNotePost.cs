using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Release
{
	/// <summary>
	/// Posting shape carrying the date as text and the items as an array.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class ReleaseNotePost : ReleaseNote
	{
		// Serve as an alternative to a StartDate
		public string StrDate { get; set; }

		// Serve as an alternative to a ReleaseNoteContentItem
		public ReleaseNoteContentItem[] ReleaseNoteContentsPost { get; set; }
	}
}
