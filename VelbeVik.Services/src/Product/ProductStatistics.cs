/*
 * SQLite table row that keeps, for each content key, a visit count and the time of the last visit.
 */
using System;
using SQLite;
using VelbeVik.Services.Base;

namespace VelbeVik.Services.Product
{
    [Table("ProductStatistics")]
    public class ProductStatistics : IModel<int>
    {
        /// <summary>
        /// SQLite assigns the Id on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string ContentKey { get; set; }

        public int VisitCount { get; set; }

        public DateTime? LastVisit { get; set; }
    }
}
