/*
 * Groups attribute values under one group code and description, as used by SubProduct.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct
{
	[ExcludeFromCodeCoverage]
	public class AttributeGroup
	{
		public string Code { get; set; }

		public string Description { get; set; }

		public IEnumerable<AttributeValue> Attributes { get; set; }
	}
}
