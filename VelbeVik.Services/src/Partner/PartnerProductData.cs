/*
 * Join row linking a partner Id to a product CID; it declares no primary key.
 */
using SQLite;

namespace VelbeVik.Services.Partner
{
    [Table("PartnerProducts")]
    public class PartnerProductData
    {
        [Indexed] public string PartnerId { get; set; }
        [Indexed] public string ProductCid { get; set; }
    }
}
