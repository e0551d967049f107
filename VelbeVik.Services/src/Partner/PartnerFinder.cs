/*
 * Reads partners from the local SQLite database, limited to those linked to a given product
 * through the PartnerProducts join table. Each query builds table names with TableInfoRetriever
 * and passes the product id and city as ? parameters. Result rows are mapped to the partner model.
 * The connection is taken once from the unit of work in the constructor and reused by every query.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.Services.Utilities;
using SQLite;
using PartnerModel = DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner;

namespace VelbeVik.Services.Partner
{
    public class PartnerFinder : IPartnerFinder
    {
        private readonly SQLiteConnection _connection;

        public PartnerFinder(IUnitOfWork uow)
        {
            _connection = uow.AsyncConnection.GetConnection();
        }

        public IEnumerable<PartnerModel> GetByProductCid(string productCid)
        {
            var query = $@"select * from {TableInfoRetriever.GetTableName(typeof(PartnerData))} p where + 
exists(select 1 from {TableInfoRetriever.GetTableName(typeof(PartnerProductData))} pp 
where pp.PartnerId=p.Id and pp.ProductCid=?)";

            // Query runs the SQL at once. Map runs per row only as the caller enumerates the
            // result.
            return _connection.Query<PartnerData>(query, productCid).Select(x => x.Map<PartnerModel>());
        }

        public IEnumerable<PartnerModel> GetByCity(string productCid, string city)
        {
            var query = $@"select * from {TableInfoRetriever.GetTableName(typeof(PartnerData))} p where City=? and + 
exists(select 1 from {TableInfoRetriever.GetTableName(typeof(PartnerProductData))} pp 
where pp.PartnerId=p.Id and pp.ProductCid=?)";

            // Arguments bind to the ? marks in order, so city must come before productCid.
            return _connection.Query<PartnerData>(query, city, productCid).Select(x => x.Map<PartnerModel>());
        }

        public IEnumerable<string> GetCities(string productCid)
        {
            var query = $@"select City from {TableInfoRetriever.GetTableName(typeof(PartnerData))} p where + 
exists(select 1 from {TableInfoRetriever.GetTableName(typeof(PartnerProductData))} pp 
where pp.PartnerId=p.Id and pp.ProductCid=?)";
            // There is no DISTINCT, so a city is listed once per linked partner. Two partners in
            // Wrocław give "Wrocław" twice.
            var partnerCities = _connection.Query<PartnerCity>(query, productCid);
            return partnerCities.Select(x => x.City);
        }

        /// <summary>
        /// Receives only the City column of the query.
        /// </summary>
        private class PartnerCity
        {
            public string City { get; set; }
        }
    }
}
