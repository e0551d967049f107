namespace VelbeVik.Services.Image
{
    using Base.Repository;
    using Base.UnitOfWork;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Pixel sizes of the offline images, read by the platform's image service. The update jobs
    /// store them beside the images they save, in the update copy of the database that the update
    /// then makes current; a screen that measures an image of the app's own resources (a stream)
    /// stores it in the current database.
    /// </summary>
    public class OfflineImagesSizesService : IOfflineImagesSizesService
    {
        private readonly IImageService _imageService;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public OfflineImagesSizesService(IImageService imageService, IUnitOfWorkFactory unitOfWorkFactory)
        {
            _imageService = imageService;
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        public IEnumerable<OfflineImageSize> GetAllWithIds(string[] imageIds)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                return uow.AsyncConnection.GetConnection().Table<OfflineImageSize>().Where(s => imageIds.Contains(s.ImageId)).ToList();
            }
        }

        public async Task CalculateAndFillDatabaseWithSize(string offlineImageId, string offlineImagePath)
        {
            await Store(offlineImageId, await _imageService.GetPixelSize(offlineImagePath), true);
        }

        public async Task CalculateAndFillDatabaseWithSize(string offlineImageId, Stream offlineImageStream)
        {
            await Store(offlineImageId, await _imageService.GetPixelSize(offlineImageStream), false);
        }

        private async Task Store(string offlineImageId, ImageSize size, bool updateCopy)
        {
            using (var uow = updateCopy ? _unitOfWorkFactory.CreateForUpdateCopy() : _unitOfWorkFactory.Create())
            {
                await new Repository<OfflineImageSize>(uow).InsertOrReplace(new OfflineImageSize { ImageId = offlineImageId, Width = size.Width, Height = size.Height });
            }
        }
    }
}
