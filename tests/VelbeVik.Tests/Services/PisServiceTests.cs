/*
 * Tests the barcode lookup against the backend process that BackendServer starts. A
 * DownloadService built on HttpClientFactory sends the request, the faked URL generator points
 * every address at the backend's barcode_subproduct route, and the faked authentication gives an
 * empty token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Download;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;
using Xunit;

namespace VelbeVik.Tests.Services
{
    public class PisServiceTests
    {
        // The barcode scanner's lookup: a known EAN gives its sub-product, an unknown code none.
        [Fact]
        public async Task GetSubProductByBarcode_FindsTheSubProduct_OrNone()
        {
            using (var backend = new BackendServer())
            {
                // The same URL fake serves both the download service and PisService, so every
                // address asked for ends on that one route.
                var urls = Fake<IUrlGenerator>.Of((name, args) => backend.BaseUrl + "services/barcode_subproduct");
                var authentication = Fake<IAuthenticationManager>.Of((name, args) => Task.FromResult(""));
                var download = new DownloadService(new HttpClientFactory(), new Lazy<IUrlGenerator>(urls), new Lazy<IAuthenticationManager>(authentication), null, null);
                var service = new PisService(download, urls);

                Assert.Equal("1SDA000001", (await service.GetSubProductByBarcode("4000000000013", "DE", "de", CancellationToken.None)).Id);
                Assert.Null(await service.GetSubProductByBarcode("4000000000000", "DE", "de", CancellationToken.None));
            }
        }
    }
}
