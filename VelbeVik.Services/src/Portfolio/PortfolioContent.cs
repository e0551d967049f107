using System;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;
using VelbeVik.Services.Base;
using SQLite;

namespace VelbeVik.Services.Portfolio
{
    [Table("PortfolioContents")]
    public class PortfolioContent : IModel<int>
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Date created.
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Date modified.
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// Still indexed for existing data, but links are made through PortfolioGid and ParentGid.
        /// </summary>
        [Indexed]
        [Obsolete("PortfolioContents are linked by Gid")]
        public int LinkedItemId { get; set; }

        public LinkedItemType LinkedItemType { get; set; }

        public ContentType ContentType { get; set; }

        public int SortOrder { get; set; }

        public string Url { get; set; }

        public string UrlName { get; set; }

        /// <summary>
        /// Gid of the owning portfolio, stored as text; PortfolioContentBO holds the same value as
        /// a Guid.
        /// </summary>
        public string PortfolioGid { get; set; }

        public string ContentKey { get; set; }

        /// <summary>
        /// Used for drawings, indicates partId in the parts documents RZP document
        /// </summary>
        public string DravevioDocumentPartId { get; set; }

        /// <summary>
        /// Stored as a string, while Portfolio.Id is an int.
        /// </summary>
        public string PortfolioId { get; set; }

        /// <summary>
        /// Gets AccessLevel of an item
        /// </summary>
        public int AccessLevel { get; set; }

        /// <summary>
        /// Gid of the parent (should be null for first-level items)
        /// </summary>
        public string ParentGid { get; set; }

        /// <summary>
        /// Name of folder item
        /// </summary>
        public string FolderName { get; set; }

        public bool IsVisibleInFavoritesForNonLogged { get; set; }
    }
}
