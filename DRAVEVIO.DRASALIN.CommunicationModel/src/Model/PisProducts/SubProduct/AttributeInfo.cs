/*
 * Names one attribute by code and description with a count of sub-product items.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct
{
	[ExcludeFromCodeCoverage]
	public class AttributeInfo
	{
		public string Code { get; set; }

		public string Description { get; set; }

		public int SubProductItemsCount { get; set; }
	}
}
