/*
 * Holds sub-product search hits, the attributes available for them, and a total item count.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct
{
	[ExcludeFromCodeCoverage]
	public class SearchResult
	{
		public IEnumerable<Info> SubProducts { get; set; }

		public IEnumerable<AttributeInfo> AvailableAttribs { get; set; }

		public int SubProductItemsCount { get; set; }

		/// <summary>
		/// Each read returns a new instance with both sequences empty and count zero; JsonIgnore
		/// keeps it out of JSON.
		/// </summary>
		[JsonIgnore] public static SearchResult EmptyResult => new SearchResult { AvailableAttribs = Enumerable.Empty<AttributeInfo>(), SubProducts = Enumerable.Empty<Info>(), SubProductItemsCount = 0 };
	}
}
