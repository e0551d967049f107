/*
 * Holds product search hits as Info items together with a count.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct;
using Newtonsoft.Json;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts
{
	[ExcludeFromCodeCoverage]
	public class PisSearchResult
	{
		public IEnumerable<Info> Items { get; set; }
		public int Count { get; set; }

		/// <summary>
		/// Each read builds a new object with no items and count zero; JsonIgnore keeps it out of
		/// serialized output.
		/// </summary>
		[JsonIgnore] public static PisSearchResult EmptyResult => new PisSearchResult { Items = Enumerable.Empty<Info>(), Count = 0 };
	}
}
