/*
 * One recorded change to a label: key, language code, value, release number, the e-mail of the
 * user and the change time.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Labels
{
    [ExcludeFromCodeCoverage]
    public class LabelHistoryItem
    {
        public string Key { get; set; }

        public string LanguageCode { get; set; }

        public string Value { get; set; }

        public string ReleaseNumber { get; set; }

        public string UserEmail { get; set; }

        public DateTime ChangeDate { get; set; }
    }
}
