/*
 * Row type that sqlite-net maps to the DashboardUrlTile table; each public property is stored as a
 * column of the same name, and no key attribute is declared.
 */
using SQLite;

namespace VelbeVik.SubViews.DashboardDynamicTiles
{
    [Table("DashboardUrlTile")]
    public class DashboardUrlTile
    {
        public string Id { get; set; }
        public int BusinessStreamId { get; set; }
        public string LanguageCode { get; set; }
        public string LanguageName { get; set; }
        public string SvgFile { get; set; }
        public string Url { get; set; }
        public string Label { get; set; }
    }
}
