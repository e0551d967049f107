/*
 * One dashboard tile holding a numeric id, an SVG file reference, a target URL, a label, a
 * business stream id and a language name and code.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Dashboard
{
    [ExcludeFromCodeCoverage]
    public class DashboardUrlTile
    {
        public int Id { get; set; }

        public string SvgFile { get; set; }

        public string Url { get; set; }

        public string Label { get; set; }

        public int BusinessStreamId { get; set; }

        public string LanguageName { get; set; }

        public string LanguageCode { get; set; }
    }
}
