using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel.EFinder
{
    //Object used as deserialized results from EFinder service
    //Do not change names of the object
    public class EFinderSearchResults
    {
        /// <summary>
        /// Property names must match the service's JSON, because Newtonsoft.Json binds by name.
        /// </summary>
        public int SearchedPartsCount { get; set; }
        public List<SearchedPartsResult> SearchedParts { get; set; }
    }

    /// <summary>
    /// Result for one searched part; Parts holds every match found for it.
    /// </summary>
    public class SearchedPartsResult
    {
        public string SearchedPartParam { get; set; }
        public string SearchedPart { get; set; }
        public List<PartsResult> Parts { get; set; }
    }

    /// <summary>
    /// One distributor offer for a part; it is filled from the service's JSON except SearchPart.
    /// </summary>
    public class PartsResult
    {
        //indicates the quantity odf the part that the user tried to search
        public int Quantity { get; set; }
        public string PartNum { get; set; }
        public string PartDesc { get; set; }
        //catalogue code
        public string AltPartNum { get; set; }
        //manufacturer material code
        public string PartMFG { get; set; }
        /// <summary>
        /// A missing value deserializes to DateTime.MinValue because the type is not nullable.
        /// </summary>
        public System.DateTime PartDate { get; set; }
        public string PartMFGName { get; set; }
        //do not user this - it's just for serialization
        public string PartMFGCode { get; set; }
        public string DisplayAltNum { get; set; }
        public string CountryCode { get; set; }
        public string CountryCode2 { get; set; }
        public string Distributor { get; set; }
        public string DistributorURI { get; set; }
       

        /// <summary>
        /// Null when the service returns no cart link.
        /// </summary>
        public ShoppingCart CartLink { get; set; }

        //Search part is from the searched parts result, not serialized from the service
        public string SearchPart { get; set; }
        //Region group is only needed due to the specificities of EU denmark, not used at all in NA
        public string RegionGroup { get; set; }

        /// <summary>
        /// May be null, and its Prices list may hold a single standard price instead of breaks.
        /// </summary>
        public PartPrice PartPrice { get; set; }

        public string Category { get; set; }
    }

    /// <summary>
    /// Count comes through as a string, so callers must parse it themselves.
    /// </summary>
    public class PartPrice
    {
        //quantity of the PartsResult for which the prices are returned
        public string Count { get; set; }
        //price currency
        public string Currency { get; set; }
        //This object may either return price breaks, or just the standard price
        public List<PartPrices> Prices { get; set; }
    }

    /// <summary>
    /// One price tier; read it together with the other entries' MinQty to pick the right tier.
    /// </summary>
    public class PartPrices
    {
        //price
        public double Price { get; set; }
        //quantity needed to get this price
        public int MinQty { get; set; }
    }

    /// <summary>
    /// Where and how to reach the distributor's cart.
    /// </summary>
    public class ShoppingCart
    {
        public string URL { get; set; }

        public string Method { get; set; }

        //variables to call webservice. Do not use this variable, as it is an DRAVEVIO service
        public string PostVars { get; set; }
    }

    /// <summary>
    /// Authorization reply from the search service; Expires is a string and is not parsed here.
    /// </summary>
    public class Authorization
    {
        //auth token provided by the service
        public string AuthToken { get; set; }

        public string Status { get; set; }

        //expiry date of the token
        public string Expires { get; set; }

        //version of the API - do not use this
        public string APIVersion { get; set; }
    }
}
