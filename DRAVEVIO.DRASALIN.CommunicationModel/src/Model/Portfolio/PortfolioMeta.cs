using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio
{
	/// <summary>
	/// Portfolio header data without its items.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class PortfolioMeta
	{
		public int Id { get; set; }
		public DateTime CreateDate { get; set; }
		public DateTime? ModifyDate { get; set; }
		public string Name { get; set; }
		public bool IsPredefined { get; set; }
		public Guid Gid { get; set; }

		public string Headline { get; set; }

		public bool IsReadOnly { get; set; } // defined originally only for "Download portfolio" editing

		public int VersionNumber { get; set; } // current portfolio version, should be legally incremented from the client

		public bool IsDeleted { get; set; }

		public bool IsHidden { get; set; } // isn't synced to devices

		public int? UserId { get; set; }

		/// <summary>
		/// Any nonzero value marks a change, whatever its exact value.
		/// </summary>
		public int DirtyFlag { get; set; } // 0 isn't changed otherwise changed somehow

		public PortfolioKind Kind { get; set; }

		public bool IsInternal { get; set; }

		public int AccessLevel { get; set; }

		/// <summary>
		/// Bit test, so other bits may be set too; for example 3 can be internal and private at
		/// once.
		/// </summary>
		public bool AccessLevelIsInternal => (AccessLevel & (int)PortfolioAccessLevel.Internal) != 0;

		public bool AccessLevelIsPrivate => (AccessLevel & (int)PortfolioAccessLevel.Private) != 0;
	}
}
