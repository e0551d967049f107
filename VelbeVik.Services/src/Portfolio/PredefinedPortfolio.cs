/*
 * Holds a predefined portfolio's metadata and its content entries in Items.
 * PredefinedPortfolioService checks Name against its Favorites names and uses VersionNumber to
 * choose which duplicate to keep.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Services.Base;

namespace VelbeVik.Services.Portfolio
{
    public class PredefinedPortfolio : IModel<int>
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string CountryCode { get; set; }

        public string LanguageCode { get; set; }

        public int? UserId { get; set; }

        public string Gid { get; set; }

        public string Headline { get; set; }

        public IList<PredefinedPortfolioContent> Items { get; set; }

        /// <summary>
        /// Among portfolios with the same Favorites name, only those with the highest value here
        /// are inserted.
        /// </summary>
        public int VersionNumber { get; set; }

        public int AccessLevel { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime? ModifyDate { get; set; }
    }
}
