/*
 * Pairs an attribute code with a value, as used in Filter's attribute filters.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct
{
	[ExcludeFromCodeCoverage]
	public class AttributeFilter
	{
		public string Code { get; set; }

		public string Value { get; set; }
	}
}
