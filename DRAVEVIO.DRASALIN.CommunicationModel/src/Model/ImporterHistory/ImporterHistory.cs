/*
 * One importer run with an id, start and end times, a StatusEnum state and error message text.
 * DtEnd is not nullable, so a run in progress still holds some DateTime value.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.ImporterHistory
{
    [ExcludeFromCodeCoverage]
    public class ImporterHistory
    {
        public int Id { get; set; }

        public DateTime DtStart { get; set; }

        public DateTime DtEnd { get; set; }

        public StatusEnum Status { get; set; }

        public string ErrorMessage { get; set; }
    }
}
