/*
 * Holds one attribute's code and description with its values as a sequence of strings.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct
{
	[ExcludeFromCodeCoverage]
	public class AttributeValue
	{
		public string Code { get; set; }

		public string Description { get; set; }

		public IEnumerable<string> Values { get; set; }
	}
}
