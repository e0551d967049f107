/*
 * Summary of one import run: a master version id, an optional version id, a start date, an int
 * status code and an error count, with StatusDesc turning the code into a display label.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.ImporterHistory
{
    [ExcludeFromCodeCoverage]
    public class ImportStatus
    {
        public int MasterVersionId { get; set; }

        public int? VersionId { get; set; }

        public DateTime StartDate { get; set; }

        public int Status { get; set; }

        public string StatusDesc
        {
            get
            {
                // Codes 1 and 2 share the label Successful and 4 means Ready for switch. Any other
                // value, including a negative one, yields an empty string; for example Status 2
                // gives Successful.
                switch (Status)
                {
                    case 0:
                        return "Importing";
                    case 1:
                    case 2:
                        return "Successful";
                    case 3:
                        return "Failed";
                    case 4:
                        return "Ready for switch";
                    default:
                        return "";
                }
            }
        }

        public int ContentErrorsCount { get; set; }
    }
}
