/*
 * Turns the downloaded partner list into database rows in the update copy. DeserializePartners
 * parses the JSON payload into partners, each paired with its product ids. SavePartnersToDb
 * replaces both tables wholesale with that data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;

using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Utilities;

using DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners;

namespace VelbeVik.Services.Update.JobsSpecific
{
    public class PartnersSpecificJob : SpecificJobBase
    {
        /// <summary>
        /// Content must not be null, because the MemoryStream constructor throws on a null buffer.
        /// The result's Data is the deserialized sequence cast to ICollection.
        /// </summary>
        public static UpdateService.DeserializedJobData DeserializePartners(UpdateService.DownloadedJobData downloadedData, UpdateService.UpdateJob job)
        {
            using (MemoryStream contentStream = new MemoryStream(downloadedData.Content))
            {
                string contentString = new StreamReader(contentStream).ReadToEnd();
                IEnumerable<PartnerWithProductCids> partnersWithProductCids = contentString != null
                    ? JsonConvert.DeserializeObject<IEnumerable<PartnerWithProductCids>>(contentString)
                    : Enumerable.Empty<PartnerWithProductCids>();

                return new UpdateService.DeserializedJobData
                {
                    UpdateJob = job,
                    Data = (ICollection)partnersWithProductCids,
                    ItemType = typeof(PartnerWithProductCids),
                };
            }
        }

        /// <summary>
        /// Null input is a no-op. Elements that are not PartnerWithProductCids are silently skipped
        /// by OfType.
        /// </summary>
        public static async Task SavePartnersToDb(IEnumerable items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                var downloadedPartners = items.OfType<PartnerWithProductCids>().ToList();
                //clear original Partner and Products tables
                using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
                {
                    var partnerRepo = new Repository<PartnerData>(uow);
                    var productRepo = new Repository<PartnerProductData>(uow);
                    // Both tables are emptied, product links first and then partners, so the
                    // insert below is a full replacement rather than a merge.
                    await productRepo.ClearTable();
                    await partnerRepo.ClearTable();

                    var dataToInsert = downloadedPartners.Select(x => x.Map<PartnerWithProductCids, PartnerData>());
                    await partnerRepo.InsertAll(dataToInsert);

                    // downloaded partners contains partnerId and corresponding ProductsCids
                    // we must transform data from partnerId - ProductCids to ProductCid - PartnerId
                    var productsToInsert = downloadedPartners
                        .Select(x => x.ProductCids.Select(cid => 
                            new PartnerProductData {PartnerId = x.Id, ProductCid = cid}))
                        .SelectMany(x => x);

                    await productRepo.InsertAll(productsToInsert);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown, so the caller still sees the error.
                LogHelper.UpdateSimpleLog(ex);
                throw;
            }
        }
    }
}
