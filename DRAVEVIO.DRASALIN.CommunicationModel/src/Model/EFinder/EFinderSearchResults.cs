/*
 * Shapes a parts-search response as a tree: EFinderSearchResults holds a count and a list of
 * SearchedPartsResult, each pairing a searched part and its parameter with a list of PartsResult
 * hits. Each hit carries part and manufacturer data, distributor details, a ShoppingCart link and
 * a PartPrice with its price list. Authorization is a separate record whose token, status, expiry
 * and API version are all strings.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.EFinder
{
    [ExcludeFromCodeCoverage]
    public class EFinderSearchResults
    {
        /// <summary>
        /// A plain int kept beside the list; nothing here ties it to SearchedParts.Count.
        /// </summary>
        public int SearchedPartsCount { get; set; }
        public List<SearchedPartsResult> SearchedParts { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class SearchedPartsResult
    {
        public string SearchedPartParam { get; set; }
        public string SearchedPart { get; set; }
        public List<PartsResult> Parts { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class PartsResult
    {
        public int Quantity { get; set; }
        public string PartNum { get; set; }
        public string PartDesc { get; set; }
        public string AltPartNum { get; set; }
        public string PartMFG { get; set; }
        /// <summary>
        /// Fully qualified because this file has no using System directive.
        /// </summary>
        public System.DateTime PartDate { get; set; }
        public string PartMFGName { get; set; }
        public string PartMFGCode { get; set; }
        public string DisplayAltNum { get; set; }
        public string CountryCode { get; set; }
        public string CountryCode2 { get; set; }
        public string Distributor { get; set; }
        public string DistributorURI { get; set; }
        public ShoppingCart CartLink { get; set; }
        public string SearchPart { get; set; }
        public string RegionGroup { get; set; }
        public PartPrice PartPrice { get; set; }
        public string Category { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class PartPrice
    {
        public string Count { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// Each PartPrices entry pairs a double Price with an int MinQty, while Count and Currency
        /// stay strings.
        /// </summary>
        public List<PartPrices> Prices { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class PartPrices
    {
        public double Price { get; set; }
        public int MinQty { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class ShoppingCart
    {
        public string URL { get; set; }
        /// <summary>
        /// Method and PostVars are free strings, and nothing here restricts Method to particular
        /// values.
        /// </summary>
        public string Method { get; set; }
        public string PostVars { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class Authorization
    {
        public string AuthToken { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Kept as text rather than DateTime, so any date parsing is left to whoever reads it.
        /// </summary>
        public string Expires { get; set; }
        public string APIVersion { get; set; }
    }
}
