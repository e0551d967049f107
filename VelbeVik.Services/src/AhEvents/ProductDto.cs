/*
 * ProductData is the SQLite row for a promoted product, linked to its event by EventId. ProductDto
 * gives callers only Cid, Title and Text.
 */
using SQLite;
using System;

namespace VelbeVik.Services.AhEvents
{
    [Table("AhEventProduct")]
    public class ProductData
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public Guid EventId { get; set; }
        public string Cid { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public class ProductDto
    {
        public string Cid { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
