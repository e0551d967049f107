/*
 * Pairs a device id with a sequence of integer document ids.
 */
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class StoredDocumentsDto
    {
        public string DeviceId { get; set; }
        public IEnumerable<int> DocumentIds { get; set; }
    }
}
