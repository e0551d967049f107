/*
 * A label key with its ValueEn text and a release number.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Labels
{
    [ExcludeFromCodeCoverage]
    public class LabelKey
    {
        public string Key { get; set; }

        public string ValueEn { get; set; }

        public string ReleaseNumber { get; set; }
    }
}
