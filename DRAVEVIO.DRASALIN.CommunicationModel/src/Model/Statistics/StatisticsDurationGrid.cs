/*
 * Holds a list of duration statistics rows with an item count; each row names a job type, document
 * details, locale, URL and size, with optional duration figures.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Statistics
{
	[ExcludeFromCodeCoverage]
	public class StatisticsDurationGrid
	{
		public List<DurationGridData> Data { get; set; }

		public int ItemsCount { get; set; }

		public class DurationGridData
		{
			public string JobType { get; set; }
			public string DocumentId { get; set; }
			public string DocumentKind { get; set; }
			public string DocumentName { get; set; }
			public string DocumentSecurityLevel { get; set; }
			public string CCode { get; set; }
			public string LangCode { get; set; }
			public string Url { get; set; }
			public string Size { get; set; }
			/// <summary>
			/// Nullable, so a row can lack any of these four figures.
			/// </summary>
			public double? Duration { get; set; }
			public double? Min { get; set; }
			public double? Max { get; set; }
			public double? Avg { get; set; }
		}
	}
}
