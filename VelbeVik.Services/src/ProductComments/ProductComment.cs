/*
 * SQLite row for one product comment: product id, link, date, an overall byte rating, three
 * optional sub-ratings that may be null, and the comment text.
 */
using System;
using SQLite;

namespace VelbeVik.Services.ProductComments
{
    [Table("ProductComments")]
    public class ProductComment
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
