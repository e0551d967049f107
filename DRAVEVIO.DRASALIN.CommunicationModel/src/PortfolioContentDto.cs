/*
 * Describes one content entry inside a portfolio: key, part id, types, URL, sort position, parent,
 * folder, access level and visibility flags. PortfolioGid and ParentGid are strings here, unlike
 * the Guid Gid in PortfolioContainerDto.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;
using System.Diagnostics;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    /// <summary>
    /// In the debugger an instance shows as, for example, "DTO abc:key1 @ 3".
    /// </summary>
    [DebuggerDisplay("DTO {PortfolioGid}:{ContentKey} @ {SortOrder}")]
    public class PortfolioContentDto
    {
        public int Id { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public string ContentKey { get; set; }
        public string DravevioDocumentPartId { get; set; }
        public ContentType ContentType { get; set; }
        public LinkedItemType LinkedItemType { get; set; }
        public string PortfolioGid { get; set; }
        public string Url { get; set; }
        public string UrlName { get; set; }
        public int SortOrder { get; set; }
        public bool IsInternal { get; set; }
        public int AccessLevel { get; set; }
        public string ParentGid { get; set; }
        public string FolderName { get; set; }
        public bool IsVisibleInFavoritesForNonLogged { get; set; }
    }
}
