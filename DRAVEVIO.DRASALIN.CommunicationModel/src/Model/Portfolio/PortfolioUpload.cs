using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio
{
	[ExcludeFromCodeCoverage]
	public class PortfolioUpload
	{
		/// <summary>
		/// The item list starts empty so the client can append directly.
		/// </summary>
		public PortfolioUpload()
		{
			this.PortfolioItem = new List<ContentItem>();
		}

		public string Name { get; set; }
		public bool IsPredefined { get; set; }
		/// <summary>
		/// A string here, while PortfolioMeta holds a Guid.
		/// </summary>
		public string Gid { get; set; }

		public string Headline { get; set; }

		public bool IsReadOnly { get; set; } // defined originally only for "Download portfolio" editing

		public int VersionNumber { get; set; } // current portfolio version, should be legally incremented from the client

		public bool IsDeleted { get; set; }

		public bool IsHidden { get; set; } // isn't synced to devices

		public List<ContentItem> PortfolioItem { get; set; }

		// Content dates.
		public DateTime CreateDate { get; set; }
		public DateTime? ModifyDate { get; set; }
	}
}
