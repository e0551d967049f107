using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.OS;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SQLite;
using Stubs.Android;
using Stubs.AndroidHost;
using VelbeVik.Navigator;
using VelbeVik.Pages;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.UserProfile;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.Tests.FirstRun;
using Xunit;

namespace VelbeVik.Tests.Jobs
{
    /// <summary>
    /// The start and onboarding (issue 19): the country step of a new install, the migrations after an app update,
    /// what's new and the crash report.
    /// </summary>
    public class StartTests
    {
        private static readonly TimeSpan Minute = TimeSpan.FromMinutes(1);

        /// <summary>
        /// J2, J5: on a new install the country step offers the backend's countries, the download asks for the pair
        /// that the user picks (DE-de: the German labels are stored) and stores the backend's content.
        /// </summary>
        [Fact]
        public void ANewInstallOffersTheBackendsCountriesAndDownloadsThePickedPair()
        {
            string data = AppSession.NewDataDir("country");
            using var host = new AndroidHost(data, _ => { });
            host.Start(AndroidHost.LaunchIntent());
            var selector = ReachCountryStep(host);

            Assert.Equal(new[] { "DE", "FR", "GB" }, selector.AvailableCountries.Select(c => c.CountryCode).OrderBy(c => c));
            // What the country picker does: the country, then its default language.
            selector.OnCountryChanged("DE");
            Assert.Equal(new[] { "de", "en" }, selector.AvailableLanguages.Select(l => l.LangCode).OrderBy(l => l));
            selector.OnCountryLanguageChanged("DE", selector.GetDefaultLanguageForCountry("DE"));
            Assert.True(host.RunUntil(() => selector.StartUpdateCommand.CanExecute(null), Minute), "no download size");
            selector.StartUpdateCommand.Execute(null);

            Assert.True(host.RunUntil(() => AppSession.BoundModel is StandardDashboardViewModel, Minute), "no dashboard");
            var settings = Resolver.Resolve<IUserCurrentSettings>();
            Assert.Equal(("DE", "de"), (settings.Country, settings.Language));
            host.Dispose();
            using var db = Store(data);
            Assert.Equal("Deutschland", db.ExecuteScalar<string>("SELECT Value FROM Localizations WHERE Key = ? AND Language = ?", "Country_Name_DE", "de"));

            // J5: what the first run stores is the backend's content: its tables, news, documents and images.
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "VelbeVik.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            int Items(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(root, "stubs", "Backend", "data", file))).AsArray().Count;
            foreach (var (table, file) in new[]
            {
                ("Countries", "tables/countries.json"), ("Language", "tables/languages.json"), ("Contents", "tables/content5.json"),
                ("Navigation", "tables/navigation2.json"), ("Trainings", "tables/trainings.json"), ("News", "news.json"),
                ("Documents", "documents.json"), ("OfflineImageSizes", "images.json")
            })
            {
                Assert.True(Items(file) == db.ExecuteScalar<int>("SELECT count(*) FROM " + table), table);
            }
            Assert.Equal(Items("images.json"), Directory.GetFiles(Path.Combine(data, ".config", "Images")).Length);
        }

        /// <summary>
        /// J44: a store from before the migrations (the code sets it at migration 1) is migrated after the update:
        /// the defaults that migrations 4, 5, 9, 11, 13 and 14 store as JSON are read back, and the dashboard opens.
        /// </summary>
        [Fact]
        public void AfterAnAppUpdateTheMigrationsStoreTheirDefaultsAndTheDashboardOpens()
        {
            var keys = new[]
            {
                AppConfigKey.RelationshipKeys, AppConfigKey.MyProfileIndustries, AppConfigKey.ProductGroupKeys,
                AppConfigKey.MyProfileIAIndustries, AppConfigKey.CdnSourceList, AppConfigKey.ServerSourceList
            };
            string data = StoppedCopy(db =>
            {
                db.Execute("DROP TABLE _MigrationHistory");
                foreach (var key in keys)
                {
                    db.Execute("DELETE FROM Config WHERE Id = ?", (int)key);
                }
            });

            using var host = new AndroidHost(data, _ => { });
            host.Start(AndroidHost.LaunchIntent());
            Assert.True(host.RunUntil(() => host.MainPage is AfterAppUpdateDataUpdatePage, Minute), "no migration page");
            var profile = (MyProfileService)Resolver.Resolve<IMyProfileService>();
            Assert.True(host.RunUntil(() => keys.All(k => profile.GetListFromConfigByKey(k).Any()) && host.MainPage is DashboardPage, Minute),
                "the migrations' defaults: " + string.Join(", ", keys.Where(k => !profile.GetListFromConfigByKey(k).Any())));
            Assert.Equal(new[] { "ChannelIntegrator", "Buildings", "ProductGroupsLVProduct", "IAWater", "Global", "Global" },
                keys.Select(k => profile.GetListFromConfigByKey(k).First().Item1));
        }

        /// <summary>
        /// J45: after an update to a new major version the start shows what's new and keeps it; OK goes to Home.
        /// </summary>
        [Fact]
        public void AfterAnUpdateWhatsNewIsShownUntilTheUserConfirmsIt()
        {
            string data = StoppedCopy(null);
            AndroidSystem.VersionName = "2.0";
            try
            {
                using var host = new AndroidHost(data, _ => { });
                host.Start(AndroidHost.LaunchIntent());
                Assert.True(host.RunUntil(() => host.MainPage is DashboardPage && Resolver.Resolve<INavigator>().CurrentView == NavigationTypeKey.WhatsNew, Minute),
                    "no what's new");
                host.RunUntil(() => false, TimeSpan.FromSeconds(3));
                Assert.Equal(NavigationTypeKey.WhatsNew, Resolver.Resolve<INavigator>().CurrentView);

                ((WhatsNewViewModel)AppSession.BoundModel).OkCommand.Execute(null);
                Assert.True(host.RunUntil(() => AppSession.BoundModel is StandardDashboardViewModel, Minute), "no Home after OK");
            }
            finally
            {
                AndroidSystem.VersionName = "1.0";
            }
        }

        /// <summary>
        /// J47: an exception on the main thread writes the crash report and ends the app; the next start shows the
        /// exception page, its Proceed goes to the dashboard, and the report reaches the backend's error tracking.
        /// </summary>
        [Fact]
        public void ACrashShowsTheExceptionPageAtTheNextStartAndIsReported()
        {
            string data;
            using (var host = AppSession.Start())
            {
                data = AndroidSystem.DataDir;
                Looper.MainLooper.Post(() => throw new InvalidOperationException("J47 crash"));
                Assert.Throws<InvalidOperationException>(() => host.RunUntil(() => false, TimeSpan.FromSeconds(10)));
            }

            using var again = new AndroidHost(data, _ => { });
            again.Start(AndroidHost.LaunchIntent());
            Assert.True(again.RunUntil(() => again.MainPage is ExceptionPage, Minute), "no exception page");
            var exception = (ExceptionPageModel)again.MainPage.BindingContext;
            Assert.Contains("J47 crash", exception.ExceptionDetails);

            using var client = new HttpClient();
            string reports = "";
            Assert.True(again.RunUntil(() =>
            {
                reports = again.Wait(client.GetStringAsync(AppSession.Backend.BaseUrl + "errorTracking/addErrors"));
                return reports.Contains("J47 crash");
            }, Minute), "no error report on the backend");

            exception.ProceedCommand.Execute(null);
            Assert.True(again.RunUntil(() => again.MainPage is DashboardPage && AppSession.BoundModel is StandardDashboardViewModel, Minute),
                "no dashboard after Proceed");
        }

        /// <summary>
        /// The welcome step of a new store (the app reaches the backend through its server and CDN lists, as in
        /// AppSession.FirstRun), skipped, leads to the country step.
        /// </summary>
        private static LanguageAndCountryDownloadSelectorPageViewModel ReachCountryStep(AndroidHost host)
        {
            Assert.True(host.RunUntil(() => host.MainPage is InitialLoadPage, Minute), "no first-run page");
            string sources = "[{\"Key\":\"Global\",\"Value\":\"" + AppSession.Backend.BaseUrl + "\"}]";
            host.Wait(Task.Run(async () =>
            {
                using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                {
                    await new AppConfigRepository(uow).InsertOrReplace(new AppConfiguration { Id = AppConfigKey.ServerSourceList, Value = sources });
                    await new AppConfigRepository(uow).InsertOrReplace(new AppConfiguration { Id = AppConfigKey.CdnSourceList, Value = sources });
                }
            }));
            var navigator = Resolver.Resolve<INavigator>();
            Assert.True(host.RunUntil(() => navigator.CurrentView == NavigationTypeKey.Instructions && !navigator.IsBusy, Minute), "no welcome step");
            ((WelcomeVelbeVikViewModel)AppSession.BoundModel).SkipLoginCommand.Execute(null);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is LanguageAndCountryDownloadSelectorPageViewModel && !navigator.IsBusy, Minute),
                "no country step");
            return (LanguageAndCountryDownloadSelectorPageViewModel)AppSession.BoundModel;
        }

        /// <summary>
        /// The data folder of a stopped app on a copy of the first run's store, changed by change (the database file
        /// opened directly) before the next start.
        /// </summary>
        private static string StoppedCopy(Action<SQLiteConnection> change)
        {
            string data;
            using (AppSession.Start())
            {
                data = AndroidSystem.DataDir;
            }
            if (change != null)
            {
                using var db = Store(data);
                change(db);
            }
            return data;
        }

        /// <summary>The database of a stopped app.</summary>
        private static SQLiteConnection Store(string data) => new SQLiteConnection(Path.Combine(data, "Documents", "abblocal.sqlite"));
    }
}
