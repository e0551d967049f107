using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.DashboardDynamicTiles;
using VelbeVik.Services.Document;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.SubViews.Hamburger;
using VelbeVik.SubViews.NewContent;
using VelbeVik.SubViews.Settings;
using VelbeVik.Tests.FirstRun;
using Xunit;

namespace VelbeVik.Tests.Jobs
{
    public class ContentUpdateTests
    {
        /// <summary>
        /// The backend's content moves to a new version (version 8, the dashboard tile renamed). With automatic
        /// updates off, the automatic check finds nothing new on the first run's unchanged content, then finds the new
        /// version; the menu's Update screen lists the new content (version 7 -> 8), and "Update now" downloads it and
        /// returns to the dashboard, with the new tile stored; the open dashboard shows the new tile and the Settings screen opened
        /// before the update the new version; Settings shows the new version and the update's size. A
        /// favourite that a user who is not signed in marked stays one, in one favourites section.
        /// </summary>
        [Fact]
        public void AfterTheBackendsVersionChanges_TheCheckFindsIt_AndUpdateNowDownloadsIt()
        {
            string data = AppSession.NewDataDir("backend");
            CopyBackendData(data);
            File.WriteAllText(Path.Combine(data, "version.json"), File.ReadAllText(Path.Combine(data, "version.json")).Replace("\"Id\": 7", "\"Id\": 8"));
            var tiles = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "tables", "dashboardUrlTile.json"))).AsArray();
            tiles[0]["Label"] = "Catalogue 2027";
            File.WriteAllText(Path.Combine(data, "tables", "dashboardUrlTile.json"), tiles.ToJsonString());
            using var backend = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "Backend", "bin", "Debug", "net10.0", "Backend.dll")}\" --Port 0 --DataDir \"{data}\"") { RedirectStandardOutput = true });
            try
            {
                string line;
                while ((line = backend.StandardOutput.ReadLine()) != null && !line.Contains("listening on "))
                {
                }
                string later = line.Substring(line.IndexOf("http", StringComparison.Ordinal)).Split(',')[0].Trim() + "/";

                using var host = AppSession.Start();
                host.Wait(Resolver.Resolve<INavigator>().ShowRootView(NavigationTypeKey.GoToDocumentCategories, string.Empty));
                var section = host.Shows<BaseDocumentationSectionViewModel>();
                Assert.True(host.RunUntil(() => section.Items.Any(), TimeSpan.FromSeconds(30)), "no documents");
                section.Items.Single(item => item.Item.DocumentItem.DravevioDocumentId == "DOC-101").Item.ChangeFavoriteStatusCommand.Execute(null);
                Assert.True(host.RunUntil(() => Resolver.Resolve<IPortfolioService>().GetPortfolioItems(Resolver.Resolve<IPortfolioService>().GetFavoritesDocumentationSection().Result).Any(), TimeSpan.FromSeconds(30)), "not in the favourites");
                var settings = host.OpenFromMenu<SettingsViewModel>(NavigationTypeKey.GoToSettings);
                settings.AutomaticUpdateIsSelected = false;
                // Settings prices a download when it opens, and the check skips a pass while that runs: it ends first.
                Assert.True(host.RunUntil(() => !string.IsNullOrEmpty(settings.UpdateSize), TimeSpan.FromSeconds(30)), "no update size");
                var checker = Resolver.Resolve<IUpdateCheckerService>();
                host.Wait(checker.UpdateCheckerLoop());
                Assert.Equal(ContentStatus.UpToDate, checker.UpdateStatus);
                // The app's server (the configuration's server and CDN lists) now answers with the new content.
                string sources = "[{\"Key\":\"Global\",\"Value\":\"" + later + "\"}]";
                host.Wait(Task.Run(async () =>
                {
                    using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                    {
                        await new AppConfigRepository(uow).InsertOrReplace(new AppConfiguration { Id = AppConfigKey.ServerSourceList, Value = sources });
                        await new AppConfigRepository(uow).InsertOrReplace(new AppConfiguration { Id = AppConfigKey.CdnSourceList, Value = sources });
                    }
                }));
                Resolver.Resolve<IUrlGenerator>().UpdateBaseServerFromSettings();

                host.Wait(checker.UpdateCheckerLoop());
                Assert.Equal(ContentStatus.UpdateAvailable, checker.UpdateStatus);

                var update = host.OpenFromMenu<ContentAvailableViewModel>("Main_UpdateButton_Title");
                Assert.Equal(("7", "8"), (update.CurrentContentVersion, update.NewContentVersion));
                long size = update.AvailableContent.Single().Size;
                update.SelectedNewContents = true;
                update.UpdateCommand.Execute(null);
                var dashboard = host.Shows<StandardDashboardViewModel>();
                Assert.True(host.RunUntil(() => !Resolver.Resolve<IUpdateService>().IsDuringUpdate, TimeSpan.FromSeconds(60)), "the update did not end");
                // The open dashboard and the Settings screen opened before the update show the new content.
                Assert.True(host.RunUntil(() => dashboard.DashboardDynamicTiles.Single().Label == "Catalogue 2027" && settings.ContentVersionText == "8", TimeSpan.FromSeconds(30)),
                    $"the open screens show {dashboard.DashboardDynamicTiles.Single().Label} and version {settings.ContentVersionText}");
                Assert.Equal("8", host.Wait(Task.Run(() =>
                {
                    using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                    {
                        return new ClientSettingsRepository(uow).GetString(ClientSettingType.CurrentVersionId);
                    }
                })));
                Assert.Equal("Catalogue 2027", Resolver.Resolve<IDashboardUrlTileService>().GetDashboardUrlTiles().Single().Label);
                settings = host.OpenFromMenu<SettingsViewModel>(NavigationTypeKey.GoToSettings);
                Assert.Equal(("8", size.ToString()), (settings.ContentVersionText, settings.LastUpdateSizeText));
                using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                {
                    Assert.True(new DocumentItemRepository(uow).Get("DOC-101", "1").Favorite, "the update cleared the favourite");
                    Assert.Equal(1, uow.AsyncConnection.GetConnection().Table<VelbeVik.Services.Portfolio.Portfolio>().Count(p => p.Name == "FavoritesDocumentationSection"));
                }
            }
            finally
            {
                backend.Kill(true);
            }
        }

        private static void CopyBackendData(string to)
        {
            string from = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "Backend", "bin", "Debug", "net10.0", "data");
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
