/*
 * Computes an offline image's size from a path or a stream and writes it to the database. It also
 * reads sizes back for an array of image ids.
 */
namespace VelbeVik.Services.Image
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;

    public interface IOfflineImagesSizesService
    {
        IEnumerable<OfflineImageSize> GetAllWithIds(string[] imageIds);

        Task CalculateAndFillDatabaseWithSize(string offlineImageId, string offlineImagePath);

        Task CalculateAndFillDatabaseWithSize(string offlineImageId, Stream offlineImageStream);
    }
}
