using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;
using VelbeVik.Controls.TopBar;
using VelbeVik.Navigator;
using VelbeVik.Pages;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.Settings;
using VelbeVik.Tests.Jobs;
using Xunit;

namespace VelbeVik.Tests.FirstRun
{
    public class FirstRunTests
    {
        /// <summary>
        /// The first run on an empty store (AppSession.FirstRun: welcome, country and language, download) ends on the
        /// dashboard with the backend's tile, where Back and Home lead; a second start on the same data goes
        /// straight to the dashboard, still talking to the backend that the first run reached, and there every screen
        /// that the navigation factory routes to gets its view model from the container, and every key that the code
        /// navigates to is routed.
        /// </summary>
        [Fact]
        public void FirstRunDownloadsTheContentAndOpensTheDashboard()
        {
            string data = AppSession.NewDataDir("firstrun");
            using (var host = AppSession.FirstRun(data))
            {
                Assert.Equal("Catalogue", ((StandardDashboardViewModel)AppSession.BoundModel).DashboardDynamicTiles.Single().Label);
                // In the first run's session, Back and Home lead from a screen to the dashboard, not to the welcome step.
                host.OpenFromMenu<SettingsViewModel>(NavigationTypeKey.GoToSettings);
                Resolver.Resolve<TopBarViewModel>().GoBackCommand.Execute(null);
                host.Shows<StandardDashboardViewModel>();
                host.OpenFromMenu<SettingsViewModel>(NavigationTypeKey.GoToSettings);
                host.OpenFromMenu<StandardDashboardViewModel>("Main_HomeButton_Title");
            }

            using var again = new Stubs.AndroidHost.AndroidHost(data, _ => { });
            again.Start(Stubs.AndroidHost.AndroidHost.LaunchIntent());
            Assert.True(again.RunUntil(() => again.MainPage != null, TimeSpan.FromSeconds(60)), "no page at the second start");
            Assert.IsType<DashboardPage>(again.MainPage);
            Assert.Equal(AppSession.Backend.BaseUrl, Resolver.Resolve<IUrlGenerator>().BaseUrl);

            // The stored profile stands for the one a signed-in user has; the preferences step reads it.
            var factory = Resolver.Resolve<INavigationViewFactory>();
            var navigated = App.NavigationKeyTests.NavigatedKeys().ToList();
            List<string> failures = again.Wait(Task.Run(async () =>
            {
                await Resolver.Resolve<IUserProfileService>().SaveProfile(new UserProfile());
                var failed = new List<string>();
                foreach (NavigationTypeKey key in Enum.GetValues(typeof(NavigationTypeKey)))
                {
                    try { await factory.GenerateStickyHeaderContext(key, null); }
                    catch (InvalidOperationException e) when (e.Message.StartsWith("Unhandled NavigationTypeKey") && !navigated.Contains(key)) { }
                    catch (Exception e) { failed.Add(key + ": " + e.Message); }
                }
                return failed;
            }), 120);
            Assert.Empty(failures);
        }
    }
}
