using System;
using System.IO;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Image;
using Xunit;

namespace VelbeVik.Tests.Services
{
    public class OfflineImagesServiceTests
    {
        // Screens find an offline image by its id as the file "<id>.png" that the update stored;
        // an image stored later is found once the update has cleared the cache.
        [Fact]
        public void AnImageIsFoundByItsId_AndOneStoredLaterAfterClearCache()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var service = new OfflineImagesService(Fake<IPathManager>.Of((name, args) => folder));
            File.WriteAllBytes(Path.Combine(folder, "ABC.png"), new byte[1]);

            Assert.Equal(Path.Combine(folder, "ABC.png"), service.GetImagePathByConnectImageId("ABC"));
            Assert.Null(service.GetImagePathByConnectImageId("XYZ"));

            File.WriteAllBytes(Path.Combine(folder, "XYZ.png"), new byte[1]);
            service.ClearCache();
            Assert.Equal(Path.Combine(folder, "XYZ.png"), service.GetImagePathByConnectImageId("XYZ"));
        }
    }
}
