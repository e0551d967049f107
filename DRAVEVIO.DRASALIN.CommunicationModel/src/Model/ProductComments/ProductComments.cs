/*
 * Holds one product review: product id, link, date, a required overall byte rating, optional
 * ratings for functionality, installation and price, and comment text.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.ProductComments
{
	[ExcludeFromCodeCoverage]
	public class ProductComments
	{
		public string ProductId { get; set; }

		public string Link { get; set; }

		public DateTime CommentDate { get; set; }

		public byte Rating { get; set; }

		public byte? RatingFunctionality { get; set; }

		public byte? RatingInstallation { get; set; }

		public byte? RatingPrice { get; set; }

		public string Comment { get; set; }

	}
}
