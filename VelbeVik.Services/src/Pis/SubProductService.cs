/*
 * Stores sub-products locally and keeps them in step with the remote product service. Store
 * fetches the image first if only a remote one exists, then inserts or updates the row; Restore
 * reads one row back. UpdateAll loads every stored row and keeps those referenced by sub-product
 * portfolio contents. It refreshes those from the remote service in batches of
 * MaxConcurrentRequests, then deletes the unreferenced rows and their images. Each step opens its
 * own unit of work; refresh and removal write through CreateForUpdateCopy.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.Pis
{
    public class SubProductService : ISubProductService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly ISubProductImageService _imageService;
        private readonly IPisService _pisService;
        /// <summary>
        /// Batch size for UpdateParallel: 25 items run as batches of 10, 10 and 5.
        /// </summary>
        private const int MaxConcurrentRequests = 10;

        public SubProductService()
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
            _imageService = Resolver.Resolve<ISubProductImageService>();
            _pisService = Resolver.Resolve<IPisService>();
        }

        public async Task Store(SubProduct subProduct, CancellationToken ctx = default)
        {
            if (subProduct == null)
                return;

            using (var uow = _unitOfWorkFactory.Create())
                await Store(uow, subProduct, ctx);
        }

        public async Task Store(IUnitOfWork uow, SubProduct subProduct, CancellationToken ctx = default)
        {
            if (subProduct == null)
                return;

            var repository = new Repository<SubProductData>(uow);
            // If StoreImage throws, the exception is dropped and the row is still written with the
            // previous LocalImageId.
            if (subProduct.HasImage && !subProduct.HasLocalImage)
            {
                try
                {
                    var localImageId = await _imageService.StoreImage(subProduct, ctx);
                    subProduct.LocalImageId = localImageId;
                }
                catch (Exception)
                {
                }
            }

            // Upsert by Id: the existing row is refilled and updated, otherwise a new row is
            // inserted.
            var data = repository.GetByKey(subProduct.Id);
            if (data == null)
            {
                var newData = new SubProductData();
                newData.FillWith(subProduct);
                await repository.Insert(newData);
            }
            else
            {
                data.FillWith(subProduct);
                await repository.Update(data);
            }
        }

        public SubProduct Restore(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new Repository<SubProductData>(uow);
                var data = repository.GetByKey(id);
                return data?.ToSubProduct();
            }
        }

        public async Task UpdateAll(CancellationToken ctx = default)
        {
            IList<SubProductData> allData;
            using (var uow = _unitOfWorkFactory.Create())
            {
                var subProductRepo = new Repository<SubProductData>(uow);
                allData = await subProductRepo.GetAll();
            }

            // Cancellation is checked before the refresh and before removal, so a cancelled run
            // deletes nothing.
            if (ctx.IsCancellationRequested)
                return;

            var usedData = await UsedInPortfolios(allData);

            await UpdateParallel(usedData, ctx);

            if (ctx.IsCancellationRequested)
                return;

            // Join returns the very instances taken from allData, so Except removes them even
            // under reference equality.
            var dataToRemove = usedData == null ? allData : allData.Except(usedData);
            await Remove(dataToRemove);
        }

        private async Task<IList<SubProductData>> UsedInPortfolios(IEnumerable<SubProductData> subProducts)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioContentRepo = new Repository<Portfolio.PortfolioContent>(uow);
                var contents = await portfolioContentRepo.GetAll();
                var values = contents
                    .Where(x => x.LinkedItemType == DRAVEVIO.DRASALIN.CommunicationModel.Enum.LinkedItemType.SubProduct)
                    .Select(x => x.ContentKey)
                    .Distinct();

                // ContentKey values are made distinct, so a row linked by three portfolio contents
                // still appears once. Rows with no matching key drop out and are later removed.
                return subProducts.Join(values, data => data.Id, id => id, (data, id) => data).ToList();
            }
        }

        private async Task UpdateParallel(IEnumerable<SubProductData> data, CancellationToken ctx)
        {
            if (data == null)
                return;

            var dataToUpdate = data.ToList();
            var doneCount = 0;
            // doneCount grows by 10 even after a short last batch. With 25 items it goes 10, 20,
            // 30, and the loop stops. Each batch waits for its slowest item. An exception from any
            // item escapes WhenAll, skipping later batches and the removal in UpdateAll.
            while (dataToUpdate.Count > doneCount)
            {
                await Task.WhenAll(dataToUpdate.Skip(doneCount).Take(MaxConcurrentRequests).Select(x => UpdateSubProduct(x, ctx)));
                doneCount += MaxConcurrentRequests;

                if (ctx.IsCancellationRequested)
                    break;
            }
        }

        private async Task UpdateSubProduct(SubProductData data, CancellationToken ctx)
        {
            if (data == null)
                return;

            try
            {
                var subProduct = await _pisService.GetSubProductAsync(data.Id, ctx);
                if (subProduct == null)
                    return;

                // Carries the stored image id over so the first Write keeps it instead of clearing
                // it.
                subProduct.LocalImageId = data.LocalImageId;

                // Each call opens a fresh update unit of work and refills the captured data row
                // from the current subProduct. The second call therefore persists the new image
                // id.
                async Task Write()
                {
                    using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
                    {
                        var subProductRepo = new Repository<SubProductData>(uow);
                        data.FillWith(subProduct);
                        await subProductRepo.Update(data);
                    }
                }

                await Write();

                // The row is written again only when the stored image's id changed.
                var localImageId = await _imageService.StoreImage(subProduct, ctx);
                // Equals(object, object) also handles a null id on either side.
                if (!Equals(localImageId, subProduct.LocalImageId))
                {
                    subProduct.LocalImageId = localImageId;
                    await Write();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task Remove(IEnumerable<SubProductData> dataToRemove)
        {
            // All deletions share one unit of work. Each row is deleted first, then its image is
            // deleted by LocalImageId.
            using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var subProductRepo = new Repository<SubProductData>(uow);
                foreach (var data in dataToRemove)
                {
                    await subProductRepo.Delete(data);
                    _imageService.DeleteImage(data.LocalImageId);
                }
            }
        }
    }
}
