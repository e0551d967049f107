using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct
{
	/// <summary>
	/// Full product detail: general attributes plus grouped attributes.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class SubProduct
	{
		public string Id { get; set; }

		public string DisplayName { get; set; }

		public string ImageUrl { get; set; }

		/// <summary>
		///  OrderCode, Product group name & number, Product type name, Product description, EAN, Order quantity, Unit, "Returnable quantity, "Product dimensions"
		/// </summary>
		public IEnumerable<AttributeValue> GeneralInfoAttributes { get; set; }

		public IEnumerable<AttributeGroup> AttributeGroups { get; set; }
	}
}
