/*
 * Row model for the Tools table. The repository filters rows by ContentName, which holds either a
 * content type name or a per-platform app key. It also matches ProductCid as a substring and uses
 * IsInternal to tell the two kinds of FAQ apart.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Base;
using SQLite;

namespace VelbeVik.Services.Tools
{
    [Table("Tools")]
    public class ToolItem : IModel<int>, IInternal
    {
        [PrimaryKey]
        [Indexed]
        public int Id { get; set; }

        [Indexed]
        public ContentType ContentType { get; set; }

        public string ConnectImageId { get; set; }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public string Url { get; set; }

        public string ImageUrl { get; set; }

        public bool IsInternal { get; set; }

        public int SortOrder { get; set; }

        public string ContentName { get; set; }

        public string ProductCid { get; set; }
    }
}
