/*
 * Plain data holder of short-named settable properties: several strings, one DateTime, a bool, a
 * long, an int DId and a nullable int Bs. System is imported here only for DateTime.
 */
using System;

namespace VelbeVik.Services.Update.Model
{
    public class MinifiedDocumentDto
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
        public int? Bs { get; set; } // BaseSystem
    }
}
