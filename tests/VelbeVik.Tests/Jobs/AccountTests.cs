using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.UserProfile;
using VelbeVik.SubViews.Hamburger;
using VelbeVik.SubViews.MyProfile;
using VelbeVik.SubViews.Settings;
using VelbeVik.Tests.FirstRun;
using Xunit;

namespace VelbeVik.Tests.Jobs
{
    public class AccountTests
    {
        /// <summary>
        /// A partner signs in through the backend's sign-in page and lands on My Profile, whose lists are
        /// the backend's configuration; a chosen industry and product group are saved and reach the backend with the
        /// user's registration, and the menu offers My Profile. Signing out in Settings clears the user, opens the backend's
        /// sign-out page and takes My Profile off the menu.
        /// </summary>
        [Fact]
        public void APartnerSignsIn_SavesTheProfileToTheBackend_AndSignsOut()
        {
            using var host = AppSession.Start();
            var profile = host.SignIn("ben", "ben");
            var authentication = Resolver.Resolve<IAuthenticationManager>();
            Assert.True(authentication.IsUserLoggedIn);
            Assert.Equal(new[] { "IndustriesBuildings", "IndustriesUtilities", "IndustriesDataCenters" }, profile.IndustriesSectionViewModel.SectionItems.Select(i => i.Item1));
            Assert.Equal(new[] { "ProductGroupSwitches", "ProductGroupBreakers" }, profile.ProductGroupSectionViewModel.SectionItems.Select(i => i.Item1));

            profile.IndustriesSectionViewModel.ToggleIndustrySelectionCommand.Execute("IndustriesUtilities");
            profile.ProductGroupSectionViewModel.ToggleIndustrySelectionCommand.Execute("ProductGroupBreakers");
            string token = host.Wait(authentication.GetValidUserAuthenticationToken());
            JsonNode registered = null;
            Assert.True(host.RunUntil(() => (registered = host.Wait(Registration(token)))?["SelectedProductGroupKeys"]?.AsArray().Count == 1, TimeSpan.FromSeconds(30)), "the profile did not reach the backend: " + registered?.ToJsonString());
            Assert.Equal("IndustriesUtilities", (string)registered["SelectedIndustryKeys"][0]);
            Assert.Equal("ProductGroupBreakers", (string)registered["SelectedProductGroupKeys"][0]);
            Assert.Equal(new[] { "IndustriesUtilities" }, Resolver.Resolve<IUserProfileService>().GetCurrentProfile().SelectedIndustryKeys);

            Assert.Contains(MenuKeys(), key => Equals(key, NavigationTypeKey.GoToMyProfile));

            var settings = host.OpenFromMenu<SettingsViewModel>(NavigationTypeKey.GoToSettings);
            Assert.True(host.RunUntil(() => settings.LogoutCommand.CanExecute(null), TimeSpan.FromSeconds(30)));
            string signOutPage = host.Browse(() => settings.LogoutCommand.Execute(null));
            Assert.StartsWith(AppSession.Backend.BaseUrl + "login_sts/logout/", signOutPage);
            Assert.False(authentication.IsUserLoggedIn);
            Assert.DoesNotContain(MenuKeys(), key => Equals(key, NavigationTypeKey.GoToMyProfile));
        }

        private static object[] MenuKeys() => Resolver.Resolve<HamburgerViewContext>().Sections.SelectMany(s => s.MenuItems).Select(i => i.CommandParameter).ToArray();

        /// <summary>What the backend keeps of the signed-in user's registration (notifications/getInfo).</summary>
        private static async Task<JsonNode> Registration(string token)
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, AppSession.Backend.BaseUrl + "notifications/getInfo");
            request.Headers.TryAddWithoutValidation("Authorization", "basic " + token);
            return JsonNode.Parse(await (await http.SendAsync(request)).Content.ReadAsStringAsync());
        }
    }
}
