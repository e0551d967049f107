/*
 * Maps a row of the SQLite table PriceItem. Every column, Price included, is stored and read as
 * text, and no primary key is declared.
 */
using SQLite;

namespace VelbeVik.Services.PriceList
{
    [Table("PriceItem")]
    public class PriceItem
    {             
        public string ProductId { get; set; }

        public string Description { get; set; }

        public string ProductGroup { get; set; }

        public string ProductType { get; set; }

        public string ProductRange { get; set; }

        public string Price { get; set; }

        public string DiscountCode { get; set; }
    }
}
