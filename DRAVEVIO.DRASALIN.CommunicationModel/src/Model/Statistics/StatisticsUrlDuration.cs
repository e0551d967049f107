/*
 * Holds chart series for URL durations: a label list and arrays of values, minimums, maximums and
 * averages.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Statistics
{
	[ExcludeFromCodeCoverage]
	public class StatisticsUrlDuration
	{
		public List<string> Labels { get; set; }
		public double[] Values { get; set; }
		public double[] MinValues { get; set; }
		public double[] MaxValues { get; set; }
		public double[] AvgValues { get; set; }
	}
}
