/*
 * Describes one entry inside a PredefinedPortfolio. IPortfolioItemsCreator turns a portfolio's
 * list of these into stored portfolio contents, linked to the parent portfolio's Gid.
 */
using System;
using VelbeVik.Services.Base;

namespace VelbeVik.Services.Portfolio
{
    public class PredefinedPortfolioContent
    {
        public int Id { get; set; }

        public int PortfolioId { get; set; }

        public string Cid { get; set; }

        public string DravevioDocumentPartId { get; set; }

        public string Content { get; set; }

        public int ContentTypeId { get; set; }

        public int? SortOrder { get; set; }

        public int AccessLevel { get; set; }

        /// <summary>
        /// Stored content matches its parent when this or its portfolio Gid equals the parent's Gid
        /// in hyphen-free form.
        /// </summary>
        public string ParentGid { get; set; }

        public string Url { get; set; }

        public string UrlName { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime? ModifyDate { get; set; }

        public bool IsVisibleInFavoritesForNonLogged { get; set; }
    }
}
