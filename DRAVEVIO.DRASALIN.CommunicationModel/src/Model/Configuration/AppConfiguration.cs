/*
 * One configuration entry stored as a string key and a string value.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Configuration
{
    [ExcludeFromCodeCoverage]
    public class AppConfiguration
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
