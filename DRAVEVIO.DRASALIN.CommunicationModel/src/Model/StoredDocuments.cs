/*
 * Lists the integer document ids tied to one device id.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model
{
	[ExcludeFromCodeCoverage]
	public class StoredDocuments
	{
		public string DeviceId { get; set; }
		public IEnumerable<int> DocumentIds { get; set; }
	}
}
