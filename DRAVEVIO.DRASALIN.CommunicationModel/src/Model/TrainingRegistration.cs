/*
 * Reports a training registration result as a numeric code, status text and debug description.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model
{
	[ExcludeFromCodeCoverage]
	public class TrainingRegistration
	{
		public int StatusCode { get; set; }
		public string Status { get; set; }
		public string DebugDescription { get; set; }
	}
}
