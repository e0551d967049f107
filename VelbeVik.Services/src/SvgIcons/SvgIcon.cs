/*
 * Row model for SVG icon records, stored in a table named after the class.
 */
using SQLite;

namespace VelbeVik.Services.SvgIcons
{
    [Table(nameof(SvgIcon))]
    public class SvgIcon
    {
        public int Id { get; set; }

        public string SvgFile { get; set; }

        public string Cid { get; set; }
    }
}
