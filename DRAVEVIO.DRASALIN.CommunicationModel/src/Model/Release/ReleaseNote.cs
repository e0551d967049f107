/*
 * Holds a release note with an optional start date and a collection of per-country content items,
 * each pointing back to its note.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Release
{
	[ExcludeFromCodeCoverage]
	public class ReleaseNote
	{
		public ReleaseNote()
		{
			// Starts Content as an empty HashSet so items can be added at once.
			Content = new HashSet<ReleaseNoteContentItem>();
		}

		public int Id { get; set; }

		public DateTime? StartDate { get; set; }

		public virtual ICollection<ReleaseNoteContentItem> Content { get; set; }

		public class ReleaseNoteContentItem
		{
			public int Id { get; set; }

			public int ReleaseNoteId { get; set; }

			public string CountryCode { get; set; }

			public string Content { get; set; }

			public string Headline { get; set; }

			public virtual ReleaseNote ReleaseNote { get; set; }
		}
	}
}
