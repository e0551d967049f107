using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SQLite;
using Stubs.Android;
using Stubs.AndroidHost;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Controls.PopOutMenu;
using VelbeVik.Controls.PopOutMenu.Views;
using VelbeVik.Navigator;
using VelbeVik.Pages;
using VelbeVik.Pages.Base;
using VelbeVik.Pages.Browser;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Rate;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Dashboard.IndustryAutomationDashboard;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.SubViews.Products;
using VelbeVik.Tests.FirstRun;
using VelbeVik.VmServices.Rate;
using VelbeVik.VmServices.UpdateApp;
using Xunit;

namespace VelbeVik.Tests.Jobs
{
    /// <summary>
    /// The start and onboarding: the country and business-stream steps of a new install, the rate prompt,
    /// the migrations after an app update, what's new and the crash report.
    /// </summary>
    public class StartTests
    {
        private static readonly TimeSpan Minute = TimeSpan.FromMinutes(1);

        /// <summary>
        /// On a new install the country step offers the backend's countries, the download asks for the pair
        /// that the user picks (DE-de: the labels job stores the German labels it downloads, which are not downloaded a
        /// second time) and stores the backend's content.
        /// </summary>
        [Fact]
        public void ANewInstallOffersTheBackendsCountriesAndDownloadsThePickedPair()
        {
            string data = AppSession.NewDataDir("country");
            using var host = StartAtTheWelcomeStep(data);
            ((WelcomeVelbeVikViewModel)AppSession.BoundModel).SkipLoginCommand.Execute(null);
            var selector = Shown<LanguageAndCountryDownloadSelectorPageViewModel>(host);

            Assert.Equal(new[] { "DE", "FR", "GB", "GP", "MX", "US" }, selector.AvailableCountries.Select(c => c.CountryCode).OrderBy(c => c));
            // What the country picker does: the country, then its default language.
            selector.OnCountryChanged("DE");
            Assert.Equal(new[] { "de", "en" }, selector.AvailableLanguages.Select(l => l.LangCode).OrderBy(l => l));
            selector.OnCountryLanguageChanged("DE", selector.GetDefaultLanguageForCountry("DE"));
            Assert.True(host.RunUntil(() => selector.StartUpdateCommand.CanExecute(null), Minute), "no download size");
            // Where the labels job stores none of the labels it downloaded, the app downloads them again.
            int labelDownloads = 0;
            using var requests = new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> options) => ActivitySamplingResult.AllData,
                ActivityStopped = request =>
                {
                    if (((string)request.GetTagItem("url.full"))?.Contains("/labels2/") == true)
                    {
                        System.Threading.Interlocked.Increment(ref labelDownloads);
                    }
                }
            };
            ActivitySource.AddActivityListener(requests);
            selector.StartUpdateCommand.Execute(null);

            Assert.True(host.RunUntil(() => AppSession.BoundModel is StandardDashboardViewModel, Minute), "no dashboard");
            var settings = Resolver.Resolve<IUserCurrentSettings>();
            Assert.Equal(("DE", "de"), (settings.Country, settings.Language));
            Assert.Equal(1, labelDownloads);
            host.Dispose();
            using var db = Store(data);
            Assert.Equal("Deutschland", db.ExecuteScalar<string>("SELECT Value FROM Localizations WHERE Key = ? AND Language = ?", "Country_Name_DE", "de"));

            // What the first run stores is what the backend serves for the pair: its tables, news, documents and images.
            using var client = new HttpClient { BaseAddress = new Uri(AppSession.Backend.BaseUrl) };
            JsonNode Served(string path)
            {
                byte[] body = client.GetByteArrayAsync(path).GetAwaiter().GetResult();
                if (body[0] != 'P')
                {
                    return JsonNode.Parse(body);
                }
                using var zip = new ZipArchive(new MemoryStream(body));
                using var entry = zip.Entries[0].Open();
                return JsonNode.Parse(entry);
            }
            foreach (var (table, path) in new[]
            {
                ("Countries", "0/countries"), ("Language", "0/languages"), ("Contents", "0/content5/DE-de"), ("Navigation", "0/navigation2/DE-de"),
                ("Trainings", "0/trainings/DE-de"), ("News", "0/de-DE/news2"), ("OfflineImageSizes", "rest/list/0/image/de-DE")
            })
            {
                Assert.True(Served(path).AsArray().Count == db.ExecuteScalar<int>("SELECT count(*) FROM " + table), table);
            }
            // The documents come as rows under a row of their field names.
            Assert.Equal(JsonNode.Parse((string)Served("documents3/0/DE-de")["Data"]).AsArray().Count - 1, db.ExecuteScalar<int>("SELECT count(*) FROM Documents"));
            Assert.Equal(Served("rest/list/0/image/de-DE").AsArray().Count, Directory.GetFiles(Path.Combine(data, ".config", "Images")).Length);
        }

        /// <summary>
        /// A new install on a device in the United States asks for consent at the welcome step until it is accepted:
        /// Reject closes the app, so the next start asks again; Accept closes the pop-up, and the country step offers the
        /// detected United States.
        /// </summary>
        [Fact]
        public void ANewInstallInTheUnitedStatesAsksForConsentUntilItIsAccepted()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                string data = AppSession.NewDataDir("consent");
                ConsentPopupContext Consent(AndroidHost host) => (ConsentPopupContext)host.PopOut<ConsentPopup>().BindingContext;
                using (var host = StartAtTheWelcomeStep(data))
                {
                    var activity = AndroidSystem.CurrentActivity;
                    Consent(host).CloseCommand.Execute(null);
                    Assert.True(host.RunUntil(() => activity.IsFinishing, Minute), "the app was not closed");
                }

                using var again = StartAtTheWelcomeStep(data);
                Consent(again).AcceptCommand.Execute(null);
                var page = Resolver.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage;
                Assert.True(again.RunUntil(() => ((PopOutLayout)page.Content).PopOutView == null, Minute), "the pop-up stayed");
                ((WelcomeVelbeVikViewModel)AppSession.BoundModel).SkipLoginCommand.Execute(null);
                Assert.Equal("US", Shown<LanguageAndCountryDownloadSelectorPageViewModel>(again).GetCurrentCountryCode());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// An internal user who signs in on the welcome step (in the browser, whose callback reaches the app) picks
        /// Industry Automation in the business-stream picker, which offers the global country and language, and Proceed
        /// starts the download. Its dashboard's Loyalty and Calculators tiles open their configured addresses, and its link tile
        /// (the backend's Catalogue) its address.
        /// </summary>
        [Fact]
        public void AnInternalUserWhoSignsInPicksTheBusinessStreamAndTheDownloadStarts()
        {
            string browsed = null;
            Action<Intent> browser = intent => browsed = intent.DataString;
            AndroidSystem.ExternalIntent += browser;
            try
            {
                using var host = StartAtTheWelcomeStep(AppSession.NewDataDir("stream"));
                ((WelcomeVelbeVikViewModel)AppSession.BoundModel).LoginCommand.Execute(null);
                Assert.True(host.RunUntil(() => browsed != null, Minute), "no sign-in page");
                host.Start(AndroidHost.IntentFor(host.Wait(SignInInBrowser(browsed, "anna")), null, new Dictionary<string, string>()));

                var selector = Shown<BusinessStreamSelectorPageViewModel>(host);
                UserSteps.Find<VelbeVik.Controls.Picker>(host.MainPage, p => p.AutomationId == "BusinessStreamPicker").SelectedIndex = 1;
                Assert.Equal(new[] { "GP" }, selector.AvailableCountries.Select(c => c.CountryCode));
                Assert.True(host.RunUntil(() => selector.ProceedCommand.CanExecute(null), Minute), "no download size");
                selector.ProceedCommand.Execute(null);
                // The dashboard of the user's stream, on the downloaded content.
                Assert.True(host.RunUntil(() => host.MainPage is DashboardPage && AppSession.BoundModel is IndustryAutomationDashboardViewModel
                    && !Resolver.Resolve<INavigator>().IsBusy, Minute), "no download");
                var settings = Resolver.Resolve<IUserCurrentSettings>();
                Assert.Equal(("GP", "engp", BusinessStream.IndustryAutomation), (settings.Country, settings.Language, settings.BusinessStream));

                foreach (var (title, address) in new[]
                {
                    ("Dashboard_Loyalty_Title_IA", "https://company.example/ia/loyalty-offers"), ("Dashboard_Calculators_Title_IA", "https://company.example/ia/calculators"),
                    ("Catalogue", "https://tiles.example/catalogue")
                })
                {
                    var tiles = UserSteps.Find<ButtonStack<ShortcutsButton>>(host.MainPage, s => s.BindingContext is IEnumerable<BaseStackButtonItem> items
                        && items.OfType<ShortcutsButtonItem>().Any(i => i.Title == title));
                    tiles.SelectedCommand.Execute(((IEnumerable<BaseStackButtonItem>)tiles.BindingContext).OfType<ShortcutsButtonItem>().Single(i => i.Title == title));
                    Assert.True(host.RunUntil(() => Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()?.BindingContext is BrowserPageViewModel browser
                        && browser.Address == address, Minute), "the " + title + " tile opened nothing");
                }
            }
            finally
            {
                AndroidSystem.ExternalIntent -= browser;
            }
        }

        /// <summary>
        /// A user in Mexico, once the first download has ended and the app has run for three minutes (the update
        /// prompt's timer), is asked to get the newer version that the backend's configuration names (not while running a
        /// newer one, 10.0 against 1.1); its button opens
        /// the configured address. Once this version has been used long enough and this launch for three minutes (its
        /// timer's clock), the rate prompt asks; Rate opens the app's page in the store.
        /// </summary>
        [Fact]
        public void AfterEnoughUseTheUpdateAndRatePromptsAskAndOpenTheirPages()
        {
            string opened = null;
            Action<Intent> store = intent => opened = intent.DataString;
            AndroidSystem.ExternalIntent += store;
            try
            {
                using var host = StartAtTheWelcomeStep(AppSession.NewDataDir("mexico"));
                ((WelcomeVelbeVikViewModel)AppSession.BoundModel).SkipLoginCommand.Execute(null);
                var selector = Shown<LanguageAndCountryDownloadSelectorPageViewModel>(host);
                selector.OnCountryLanguageChanged("MX", selector.GetDefaultLanguageForCountry("MX"));
                Assert.True(host.RunUntil(() => selector.StartUpdateCommand.CanExecute(null), Minute), "no download size");
                selector.StartUpdateCommand.Execute(null);
                Assert.True(host.RunUntil(() => AppSession.BoundModel is StandardDashboardViewModel, Minute), "no dashboard");

                var update = (ITimer)typeof(UpdateAppRequestService).GetField("_timer", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Resolver.Resolve<IUpdateAppRequestService>());
                update.TotalTimeInSeconds = 200;
                // Running a newer version (10.0) than the configuration's 1.1, the user is not asked.
                AndroidSystem.VersionName = "10.0";
                try
                {
                    update.Tick();
                    Assert.False(host.RunUntil(() => AndroidSystem.Dialogs.Any(d => d.Title == "ChinaPopup_Title"), TimeSpan.FromSeconds(3)), "asked to update 10.0 to 1.1");
                }
                finally
                {
                    AndroidSystem.VersionName = "1.0";
                }
                update.Tick();
                host.Answer("ChinaPopup_Title", "ChinaPopup_GetTheApp");
                Assert.True(host.RunUntil(() => opened != null, Minute), "the update's address was not opened");
                Assert.Equal("https://company.example/app/download", opened);

                opened = null;
                AppRuntimeInfo.AppRuntimeWithVersion = new AppVersionRuntimeModel { RuntimeInSeconds = 480, AppVersion = AndroidSystem.VersionName };
                var timer = (ITimer)typeof(RateRequestService).GetField("_timer", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Resolver.Resolve<IRateRequestService>());
                timer.TotalTimeInSeconds = 200;
                timer.Tick();

                host.Answer("RatingApp_Title".Localize(), "RatingApp_Rate".Localize());
                Assert.True(host.RunUntil(() => opened != null, Minute), "the store was not opened");
                Assert.Equal("market://details?id=" + AndroidSystem.PackageName, opened);
            }
            finally
            {
                AndroidSystem.ExternalIntent -= store;
            }
        }

        /// <summary>
        /// A store from before the migrations (the code sets it at migration 1) is migrated after the update:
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
        /// After an update to a new major version the start shows what's new and keeps it; OK goes to Home, whose news
        /// tile shows its news also after a longer list.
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

                // Home's news tile, given a list of six and then its own shorter one, shows the shorter one.
                var news = UserSteps.Find<DashboardNewsGridControl>(host.MainPage);
                Assert.True(host.RunUntil(() => news.ItemsSource?.Any() == true, Minute), "no news on Home");
                var own = news.ItemsSource.ToList();
                news.ItemsSource = Enumerable.Range(0, 6).Select(i => own[i % own.Count]).ToList();
                news.ItemsSource = own;
                Assert.Equal(own, (List<NewsContentPO>)UserSteps.Find<NewsGridItemView>(news).BindingContext);
            }
            finally
            {
                AndroidSystem.VersionName = "1.0";
            }
        }

        /// <summary>
        /// An exception on the main thread writes the crash report and ends the app; the next start shows the
        /// exception page, its Proceed goes to the dashboard, and the report reaches the backend's error tracking, also
        /// when a report that an earlier crash cut off lies beside it.
        /// </summary>
        [Fact]
        public void ACrashShowsTheExceptionPageAtTheNextStartAndIsReported()
        {
            string data;
            using (var host = AppSession.Start())
            {
                data = AndroidSystem.DataDir;
                Looper.MainLooper.Post(() => throw new InvalidOperationException("crash on the main thread"));
                Assert.Throws<InvalidOperationException>(() => host.RunUntil(() => false, TimeSpan.FromSeconds(10)));
            }
            // Beside the pending report lies one that an earlier crash cut off while it was written (the sender's folder
            // is the one of the process's first start).
            object senders = typeof(ErrorSenderGateway).GetField("_factory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string pending = ((ReliableSenderConfiguration<ErrorTrackData>)senders.GetType().GetField("_config", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(senders)).StorageFolder;
            File.WriteAllText(Path.Combine(pending, Guid.NewGuid().ToString("N") + ".json"), "{\"Version\":\"1.0\",\"AppId\":\"VelbeVik Android\",\"Message\":\"System.");

            using var again = new AndroidHost(data, _ => { });
            again.Start(AndroidHost.LaunchIntent());
            Assert.True(again.RunUntil(() => again.MainPage is ExceptionPage, Minute), "no exception page");
            var exception = (ExceptionPageModel)again.MainPage.BindingContext;
            Assert.Contains("crash on the main thread", exception.ExceptionDetails);

            using var client = new HttpClient();
            string reports = "";
            Assert.True(again.RunUntil(() =>
            {
                reports = again.Wait(client.GetStringAsync(AppSession.Backend.BaseUrl + "errorTracking/addErrors"));
                return reports.Contains("crash on the main thread");
            }, Minute), "no error report on the backend");

            exception.ProceedCommand.Execute(null);
            Assert.True(again.RunUntil(() => again.MainPage is DashboardPage && AppSession.BoundModel is StandardDashboardViewModel, Minute),
                "no dashboard after Proceed");
        }

        /// <summary>
        /// A new store at the welcome step (the app reaches the backend through its server and CDN lists, as in
        /// AppSession.FirstRun).
        /// </summary>
        private static AndroidHost StartAtTheWelcomeStep(string data)
        {
            var host = new AndroidHost(data, _ => { });
            host.Start(AndroidHost.LaunchIntent());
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
            // The app read its server list at the start, before the lists were set; it reads it again when they change.
            Resolver.Resolve<IUrlGenerator>().UpdateBaseServerFromSettings();
            Assert.True(host.RunUntil(() => Resolver.Resolve<INavigator>() is var navigator && navigator.CurrentView == NavigationTypeKey.Instructions
                && !navigator.IsBusy, Minute), "no welcome step");
            return host;
        }

        /// <summary>Runs until the navigator shows a view bound to a T and is idle; the view model.</summary>
        private static T Shown<T>(AndroidHost host) where T : class
        {
            Assert.True(host.RunUntil(() => AppSession.BoundModel is T && !Resolver.Resolve<INavigator>().IsBusy, Minute), "no " + typeof(T).Name);
            return (T)AppSession.BoundModel;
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

        /// <summary>The browser's sign-in page, filled in by the user and sent; the address that it sends the browser to.</summary>
        private static async Task<string> SignInInBrowser(string page, string user)
        {
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            string form = await http.GetStringAsync(page);
            var fields = new Dictionary<string, string>
            {
                ["redirect"] = Regex.Match(form, "name=\"redirect\" value=\"([^\"]*)\"").Groups[1].Value, ["username"] = user, ["password"] = user
            };
            var response = await http.PostAsync(new Uri(new Uri(page), Regex.Match(form, "action=\"([^\"]*)\"").Groups[1].Value), new FormUrlEncodedContent(fields));
            return response.Headers.Location.OriginalString;
        }

        /// <summary>The database of a stopped app.</summary>
        private static SQLiteConnection Store(string data) => new SQLiteConnection(Path.Combine(data, "Documents", "abblocal.sqlite"));
    }
}
