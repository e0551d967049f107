using System;
using System.IO;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Stubs.AndroidHost;
using VelbeVik.Android.NativeServices;
using VelbeVik.Navigator;
using VelbeVik.Pages;
using VelbeVik.Pages.Base;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Notification;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.SubViews.Dashboard.Abstract;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.Tests.Services;
using Android.OS;
using SQLite;
using System.Reflection;
using System.Runtime.CompilerServices;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.JobsSpecific;
using VelbeVik.Services.Utilities.DataAccess;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace VelbeVik.Tests.FirstRun
{
    /// <summary>
    /// What the job tests share: one backend stand-in for the test process, and the store of one first run against it.
    /// Start() gives a test the app started on a new copy of that store, at the dashboard.
    /// </summary>
    public static class AppSession
    {
        private static readonly Lazy<BackendServer> _backend = new Lazy<BackendServer>(() =>
        {
            var backend = new BackendServer();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => backend.Dispose();
            return backend;
        });

        private static string _store;

        private static IResolver _lastApp;

        public static BackendServer Backend => _backend.Value;

        /// <summary>The binding context of the view that the navigator shows now.</summary>
        public static object BoundModel => ((ModePage)Resolver.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage)?.CurrentView?.BindingContext;

        /// <summary>
        /// The first run on the empty store in dataDir, as a user goes through it: the welcome step (skip the login), the
        /// country and language step (start), the download from the backend, the dashboard. The app reaches the backend
        /// through its own server and CDN lists (AppConfig ServerSourceList and CdnSourceList, "Global"), set on the new
        /// store; the downloaded configuration keeps them. Returns the host, at the dashboard.
        /// </summary>
        public static AndroidHost FirstRun(string dataDir, Action<string> output = null)
        {
            var host = new AndroidHost(dataDir, output ?? (_ => { }));
            host.Start(AndroidHost.LaunchIntent());
            Assert.True(host.RunUntil(() => host.MainPage is InitialLoadPage, TimeSpan.FromSeconds(60)), "no first-run page");

            string sources = "[{\"Key\":\"Global\",\"Value\":\"" + Backend.BaseUrl + "\"}]";
            host.Wait(Task.Run(async () =>
            {
                using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                {
                    await new AppConfigRepository(uow).InsertOrReplace(new AppConfiguration { Id = AppConfigKey.ServerSourceList, Value = sources });
                    await new AppConfigRepository(uow).InsertOrReplace(new AppConfiguration { Id = AppConfigKey.CdnSourceList, Value = sources });
                }
            }));

            var navigator = Resolver.Resolve<INavigator>();
            Assert.True(host.RunUntil(() => navigator.CurrentView == NavigationTypeKey.Instructions && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no welcome step");
            ((WelcomeVelbeVikViewModel)BoundModel).SkipLoginCommand.Execute(null);
            Assert.True(host.RunUntil(() => BoundModel is LanguageAndCountryDownloadSelectorPageViewModel, TimeSpan.FromSeconds(30)), "no country and language step");
            var selector = (LanguageAndCountryDownloadSelectorPageViewModel)BoundModel;
            Assert.True(host.RunUntil(() => selector.StartUpdateCommand.CanExecute(null) && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no download size");
            selector.StartUpdateCommand.Execute(null);
            Assert.True(host.RunUntil(() => BoundModel is StandardDashboardViewModel, TimeSpan.FromSeconds(60)), "no dashboard");
            return host;
        }

        /// <summary>
        /// The app started on a new copy of the first run's store (the first run is made once, by the first test that
        /// asks), run until the dashboard shows. The test disposes the host.
        /// </summary>
        public static AndroidHost Start(Action<string> output = null)
        {
            if (_store == null)
            {
                // The copies come from a folder that no app runs on: the first run's app may still have work under way.
                string firstRun = NewDataDir("firstrun");
                FirstRun(firstRun).Dispose();
                string store = NewDataDir("store");
                WithStoreClosed(() => Copy(firstRun, store));
                _store = store;
            }
            string data = NewDataDir("job");
            Copy(_store, data);
            var host = new AndroidHost(data, output ?? (_ => { }));
            host.Start(AndroidHost.LaunchIntent());
            Assert.True(host.RunUntil(() => host.MainPage is DashboardPage && BoundModel is StandardDashboardViewModel
                && !Resolver.Resolve<INavigator>().IsBusy, TimeSpan.FromSeconds(60)), "no dashboard on the stored content");
            return host;
        }

        /// <summary>Runs the main loop until the task ends (the app's main-thread work goes on meanwhile); its result.</summary>
        public static T Wait<T>(this AndroidHost host, Task<T> task, int seconds = 60)
        {
            host.Wait((Task)task, seconds);
            return task.Result;
        }

        public static void Wait(this AndroidHost host, Task task, int seconds = 60)
        {
            Assert.True(host.RunUntil(() => task.IsCompleted, TimeSpan.FromSeconds(seconds)), "the task did not end in time");
            task.GetAwaiter().GetResult();
        }

        public static string NewDataDir(string name) => Path.Combine(Path.GetTempPath(), "velbevik-" + name + "-" + Guid.NewGuid().ToString("N"));

        /// <summary>Runs the action while no app works on the database, with the pooled connections closed.</summary>
        private static void WithStoreClosed(Action action)
        {
            Task<IAccessLock> claim = new DatabaseAccessProviderFactory().ClaimAccess();
            Assert.True(Looper.MainLooper.RunUntil(() => claim.IsCompleted, TimeSpan.FromSeconds(60)), "the database stayed busy");
            try
            {
                SQLiteAsyncConnection.ResetPool();
                action();
            }
            finally
            {
                claim.Result.Release();
            }
        }

        /// <summary>
        /// A test process starts App many times (a device once a process). The update jobs keep the services they use in
        /// statics that the first use in a process fills, and each start's automatic update check
        /// (UpdateCheckerService.StartService, a loop with no end) lives on after its host is gone, updating the store of
        /// whichever test runs then. So when an App loads, the jobs' statics are taken from its container, and the update
        /// service of the App before it is marked as updating, which its check waits out. Likewise the push token handler
        /// keeps the notification service of the App that first stored a token (a dashboard registers one two minutes
        /// after it opens, and an old App's dashboard still does): through that App's units of work, which no later App's
        /// database swap holds back, a token went into the store during an update's swap ("no such table: Settings" in
        /// the update). So each App that loads puts its own service there, and a token is stored through the App that runs
        /// then. Left empty, the handler resolved it through the App being started: on a new store, before that App's
        /// store had its default settings, so the App's settings read no country and its start failed in UrlGenerator.
        /// The shown dashboard's connection check (a timer) went on as well, and its network manager resolved the
        /// UrlGenerator in the same way: the end of a host's process ends the check, as the dashboard's leaving does.
        /// A task that failed unobserved is reported (MainActivity's popup) when the finalizer finds it, which was in the
        /// middle of a later test (a first run leaves such a task, SQLiteConnectionFactory's write-ahead logging): the end
        /// of a host's process finalizes what its App left, so that its popup comes up in that App, as in its own process.
        /// </summary>
        [ModuleInitializer]
        internal static void OneAppAtATime()
        {
            FormsAppCompatActivity.ApplicationLoaded += application =>
            {
                var app = Resolver.Resolve<IResolver>();
                if (_lastApp != null && _lastApp != app)
                {
                    typeof(UpdateService).GetField("_isDuringUpdate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_lastApp.Resolve<IUpdateService>(), true);
                    foreach (var field in typeof(SpecificJobBase).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                    {
                        field.SetValue(null, Resolver.Resolve(field.FieldType));
                    }
                }
                typeof(PushNotificationTokenHandler).GetField("_notificationService", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, app.Resolve<INotificationServiceProxy>());
                _lastApp = app;
            };
            AndroidHost.ProcessEnding += () =>
            {
                // An update that the app began (a sign-in sync) would go on after its host is gone, through the jobs'
                // statics that the next app takes over, and resolve its services through that app while it starts (a
                // new store's start then failed in UrlGenerator, as above): it ends first, whichever test starts next.
                Looper.MainLooper.RunUntil(() => _lastApp?.Resolve<IUpdateService>().IsDuringUpdate != true, TimeSpan.FromSeconds(60));
                GC.Collect();
                GC.WaitForPendingFinalizers();
                if ((_lastApp?.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage as ModePage)?.CurrentView?.BindingContext is BaseDashboardViewModel dashboard)
                {
                    dashboard.OnViewDisappearing();
                }
            };
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.Combine(to, Path.GetRelativePath(from, dir)));
            }
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, Path.Combine(to, Path.GetRelativePath(from, file)));
            }
        }
    }
}
