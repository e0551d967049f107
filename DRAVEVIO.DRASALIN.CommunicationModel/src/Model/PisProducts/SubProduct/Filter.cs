/*
 * Describes a sub-product search by a keyword plus any number of attribute code and value filters.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct
{
	[ExcludeFromCodeCoverage]
	public class Filter
	{
		public string KeyWord { get; set; }

		public IEnumerable<AttributeFilter> AttribFilters { get; set; }
	}
}
