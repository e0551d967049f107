using System;
using System.Net.Http;
using System.Threading.Tasks;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Download;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;
using Xunit;

namespace VelbeVik.Tests.Services
{
    public class DownloadServiceTests
    {
        // The sign-in and the portfolio calls go through this client: form parameters reach the
        // server, the token that it gives goes back as the "basic" authorization header, a relative
        // address is put on the base, and a refused call throws HttpRequestException.
        [Fact]
        public async Task SignIn_ThenTheTokenOpensTheUsersPortfolios()
        {
            using (var backend = new BackendServer())
            {
                string token = "";
                var urls = Fake<IUrlGenerator>.Of((name, args) => backend.BaseUrl + args[0]);
                var authentication = Fake<IAuthenticationManager>.Of((name, args) => Task.FromResult(token));
                var service = new DownloadService(new HttpClientFactory(), new Lazy<IUrlGenerator>(urls),
                    new Lazy<IAuthenticationManager>(authentication), null, null);

                var login = await service.PostAsync<LoginResult>(backend.BaseUrl + "login", new[]
                {
                    new Parameter { Name = "username", Value = "anna", Type = ParameterType.RequestBody },
                    new Parameter { Name = "password", Value = "anna", Type = ParameterType.RequestBody }
                });
                await Assert.ThrowsAsync<HttpRequestException>(() => service.GetRawAsync("manage/synchronizeportfolio/DE-de/get/0"));

                token = login.ClientAuthenticationToken;
                Assert.Equal("[]", await service.GetRawAsync("manage/synchronizeportfolio/DE-de/get/0"));
            }
        }
    }
}
