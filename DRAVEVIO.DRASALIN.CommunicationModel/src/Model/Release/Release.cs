using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Release
{
	/// <summary>
	/// ReleaseNumber is a double, so 1.10 and 1.1 are the same value.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class Release
	{
		/// <summary>
		/// A major number, e.g. 1.1, 1.2
		/// </summary>
		public double ReleaseNumber { get; set; }

		public DateTime? FromDate { get; set; }
	}
}
