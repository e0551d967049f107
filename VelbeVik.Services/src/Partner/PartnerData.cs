/*
 * SQLite row for one partner in the Partners table. Id is the primary key that PartnerProducts
 * rows refer to. City is indexed for the by-city queries, and PartnerFinder maps rows to the
 * partner model.
 */
using SQLite;

namespace VelbeVik.Services.Partner
{
    [Table("Partners")]
    public class PartnerData
    {
        [PrimaryKey, Indexed] public string Id { get; set; }
        public string Name { get; set; }
        public string Logo { get; set; }
        public string Description { get; set; }

        public string CountryCode { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        [Indexed] public string City { get; set; }
        public string Street { get; set; }

        public string Phone { get; set; }
        public string Email { get; set; }
        public string Www { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
