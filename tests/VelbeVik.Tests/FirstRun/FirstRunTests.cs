using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;
using Stubs.Android;
using Stubs.AndroidHost;
using VelbeVik.Navigator;
using VelbeVik.Pages;
using VelbeVik.Pages.Base;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.UserProfile;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.Tests.Services;
using Xunit;

namespace VelbeVik.Tests.FirstRun
{
    public class FirstRunTests
    {
        /// <summary>
        /// The first run on an empty store, as a user goes through it: the welcome step (skip the login), the country
        /// and language step (start), the initial download from the backend stand-in, then the dashboard over what it
        /// downloaded; a second start on the same data goes straight to the dashboard, and there every screen that
        /// the navigation factory routes to gets its view model from the container. The app reaches the backend
        /// through its own server and CDN lists (AppConfig ServerSourceList and CdnSourceList, "Global"), which the
        /// test sets on the new store and the downloaded configuration then keeps.
        /// </summary>
        [Fact]
        public void FirstRunDownloadsTheContentAndOpensTheDashboard()
        {
            string data = Path.Combine(Path.GetTempPath(), "velbevik-firstrun-" + Guid.NewGuid().ToString("N"));
            using (var backend = new BackendServer())
            {
                using var host = new AndroidHost(data, _ => { });
                host.Start(AndroidHost.LaunchIntent());
                Assert.True(host.RunUntil(() => host.MainPage is InitialLoadPage, TimeSpan.FromSeconds(60)), "no first-run page");

                string sources = "[{\"Key\":\"Global\",\"Value\":\"" + backend.BaseUrl + "\"}]";
                Task config = Task.Run(async () =>
                {
                    using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                    {
                        await new AppConfigRepository(uow).InsertOrReplace(new AppConfiguration { Id = AppConfigKey.ServerSourceList, Value = sources });
                        await new AppConfigRepository(uow).InsertOrReplace(new AppConfiguration { Id = AppConfigKey.CdnSourceList, Value = sources });
                    }
                });
                Assert.True(host.RunUntil(() => config.IsCompleted, TimeSpan.FromSeconds(10)));
                config.Wait();

                var navigator = Resolver.Resolve<INavigator>();
                Func<object> boundModel = () => ((ModePage)Resolver.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage)?.CurrentView?.BindingContext;
                Assert.True(host.RunUntil(() => navigator.CurrentView == NavigationTypeKey.Instructions && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no welcome step");
                ((WelcomeVelbeVikViewModel)boundModel()).SkipLoginCommand.Execute(null);
                Assert.True(host.RunUntil(() => boundModel() is LanguageAndCountryDownloadSelectorPageViewModel, TimeSpan.FromSeconds(30)), "no country and language step");
                var selector = (LanguageAndCountryDownloadSelectorPageViewModel)boundModel();
                Assert.True(host.RunUntil(() => selector.StartUpdateCommand.CanExecute(null), TimeSpan.FromSeconds(30)), "no download size");
                selector.StartUpdateCommand.Execute(null);

                Assert.True(host.RunUntil(() => boundModel() is StandardDashboardViewModel, TimeSpan.FromSeconds(60)), "no dashboard");
                Assert.Equal("Catalogue", ((StandardDashboardViewModel)boundModel()).DashboardDynamicTiles.Single().Label);
                host.Dispose();

                using var again = new AndroidHost(data, _ => { });
                again.Start(AndroidHost.LaunchIntent());
                Assert.True(again.RunUntil(() => again.MainPage != null, TimeSpan.FromSeconds(60)), "no page at the second start");
                Assert.IsType<DashboardPage>(again.MainPage);

                // The stored profile stands for the one a signed-in user has; the preferences step reads it.
                var factory = Resolver.Resolve<INavigationViewFactory>();
                Task<List<string>> resolveAll = Task.Run(async () =>
                {
                    await Resolver.Resolve<IUserProfileService>().SaveProfile(new UserProfile());
                    var failures = new List<string>();
                    foreach (NavigationTypeKey key in Enum.GetValues(typeof(NavigationTypeKey)))
                    {
                        try { await factory.GenerateStickyHeaderContext(key, null); }
                        catch (InvalidOperationException e) when (e.Message.StartsWith("Unhandled NavigationTypeKey")) { }
                        catch (Exception e) { failures.Add(key + ": " + e.Message); }
                    }
                    return failures;
                });
                Assert.True(again.RunUntil(() => resolveAll.IsCompleted, TimeSpan.FromSeconds(120)), "the screens did not resolve in time");
                Assert.Empty(resolveAll.Result);
            }
        }
    }
}
