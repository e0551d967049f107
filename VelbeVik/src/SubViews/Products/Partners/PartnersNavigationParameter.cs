/*
 * Immutable carrier that passes a product identifier together with its partners as one navigation
 * argument.
 */
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners;

namespace VelbeVik.SubViews.Products.Partners
{
    public class PartnersNavigationParameter
    {
        public PartnersNavigationParameter(string productCid,IEnumerable<Partner> partners)
        {
            ProductCid = productCid;
            Partners = partners;
        }

        public string ProductCid { get;  }

        public IEnumerable<Partner> Partners { get; }
    }
}
