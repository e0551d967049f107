/*
 * Flat data record with short-named properties: an int, several strings, a DateTime, a bool, a
 * long and a nullable int. Serializing by property name emits these names as keys, so renaming any
 * property changes the wire format that readers expect.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates
{
    [ExcludeFromCodeCoverage]
    public class MinifiedDocument
    {
        public int DId { get; set; }

        public string AId { get; set; }

        public string Lc { get; set; }

        public string AdpId { get; set; }

        public string ArId { get; set; }

        public DateTime Cd { get; set; }

        public string Dk { get; set; }

        public string Ur { get; set; }

        public bool I { get; set; }

        public string T { get; set; }

        public string D { get; set; }

        public string Sum { get; set; }

        public long S { get; set; }

        public string Fe { get; set; }

        public int? Bs { get; set; }
    }
}
