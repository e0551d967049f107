/*
 * Looks up Partner records for a product CID, optionally narrowed to one city, and lists the
 * cities available for that product.
 */
using System.Collections.Generic;

namespace VelbeVik.Services.Partner
{
    using DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners;

    public interface IPartnerFinder
    {
        IEnumerable<Partner> GetByProductCid(string productCid);

        IEnumerable<Partner> GetByCity(string productCid, string city);

        IEnumerable<string> GetCities(string productCid);
    }
}
