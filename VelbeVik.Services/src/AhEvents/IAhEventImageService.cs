/*
 * Stores and removes event image files; downloads take ImageInfo items and removals take id
 * strings.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.AhEvents
{
    public interface IAhEventImageService
    {
		Task DownloadImagesAsync(IEnumerable<ImageInfo> imageIds, CancellationToken ctx = default);
        Task RemoveImagesAsync(IEnumerable<string> imageIds, CancellationToken ctx = default);
    }
}
