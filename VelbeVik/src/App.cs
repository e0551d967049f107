using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Features.ResolveAnything;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.TopBar;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.BackgroundTaskManager;
using VelbeVik.Services.DbInitializer;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.News;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Statistics;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.JobsSpecific;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.AutofacResolver;
using VelbeVik.Services.Utilities.GoogleAnalyticsUtm;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Business.DataPreparation.Factories;
using VelbeVik.SubViews.Hamburger;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Messaging;
using VelbeVik.VmServices.Rate;
using VelbeVik.VmServices.Search;
using VelbeVik.VmServices.UpdateApp;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.DownloadStatistics;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;
using PresentationMode = VelbeVik.Services.Portfolio.PresentationMode;

namespace VelbeVik
{
    /// <summary>
    /// The shared start of the program. The platform head registers its own services on the builder
    /// before it hands it in; everything shared is registered here. Each activity hands in a new
    /// builder with its own platform services, so each App builds its container; the senders and the
    /// mappings are set up once per process.
    /// </summary>
    public class App : Application
    {
        private static bool _isProcessSetUp;

        /// <summary>
        /// True once the first start has run in this process. The platform head reads it after the
        /// constructor to do its own one-time set-up, so it is set in OnStart, not here.
        /// </summary>
        public static bool IsAppSet { get; private set; }

        /// <summary>
        /// The notification tapped to open the app, or null.
        /// </summary>
        public static ConnectNotification Notification { get; private set; }

        /// <summary>
        /// The crash report left by the last run; while it is set the start shows the exception page.
        /// </summary>
        public static string ExInfo { get; set; }

        public App(string exceptionJson, ContainerBuilder builder, ConnectNotification notification)
        {
            if (!string.IsNullOrEmpty(exceptionJson))
            {
                ExInfo = exceptionJson;
            }
            Notification = notification;

            RegisterServices(builder);
            Resolver.SetResolver(new AutofacResolver(builder.Build()));
            if (!_isProcessSetUp)
            {
                _isProcessSetUp = true;
                InitializeGateways();
            }

            // The platform head resolves the navigator and other services right after this
            // constructor, and they read the user's settings, so the database is made first.
            string branchName = Resolver.Resolve<BranchService>().GetBranchName();
            Task.Run(() => Resolver.Resolve<IDatabaseInitializer>().Initialize(branchName)).GetAwaiter().GetResult();
            InitializeServiceGateways();
        }

        /// <summary>
        /// Ends the program (the exit button of the exception page).
        /// </summary>
        public static void Terminate()
        {
            Current?.Quit();
        }

        protected override async void OnStart()
        {
            IsAppSet = true;
            Colors.Initialize();
            await StartAsync();
        }

        protected override void OnSleep()
        {
            Colors.IsInTheBackground = true;
            Resolver.Resolve<IRateRequestService>().OnSleep();
            Resolver.Resolve<IUpdateAppRequestService>().OnSleep();
        }

        protected override void OnResume()
        {
            Resolver.Resolve<IRateRequestService>().OnResume();
            Resolver.Resolve<IUpdateAppRequestService>().OnResume();
        }

        /// <summary>
        /// Labels, then the first page: the exception page after a crash, else what the
        /// start mode says; a tapped notification turns the dashboard into its notification mode.
        /// </summary>
        private static async Task StartAsync()
        {
            string branchName = Resolver.Resolve<BranchService>().GetBranchName();
            IStartupService startupService = Resolver.Resolve<IStartupService>();
            // The addresses carry the stored data version, as after an update.
            Resolver.Resolve<IUrlGenerator>().SetDataVersion(VersionSpecificJob.GetDataVersionIdForDownload(true));
            await startupService.LoadLabelsIfNecessary();
            PresentationMode mode = await startupService.GetInitialMode(branchName);

            if (!string.IsNullOrEmpty(ExInfo))
            {
                mode = PresentationMode.Exception;
            }
            else if (mode == PresentationMode.Dashboard && Notification?.NotificationType == NotificationType.MassNotification)
            {
                mode = PresentationMode.MessageNotification;
            }
            else if (mode == PresentationMode.Dashboard && Notification?.NotificationType == NotificationType.Background)
            {
                mode = PresentationMode.ContentAvailable;
            }

            INavigator navigator = Resolver.Resolve<INavigator>();
            await navigator.SetUpInitialMode(mode);

            // Only UWP queues work on the background task manager; the dashboard starts the update checker.
            if (Device.RuntimePlatform == Device.UWP)
            {
                _ = Resolver.Resolve<IBackgroundTaskManager>().Start();
            }

            Resolver.Resolve<IMessenger>().Send(MessageKeys.ApplicationInitialized);
        }

        #region Container

        /// <summary>
        /// Services are registered by name: a class Foo of the program's assemblies serves IFoo, one
        /// per container. Registrations of the platform head stay. Pages, views and view models are
        /// made on demand, a new one each time.
        /// </summary>
        private static void RegisterServices(ContainerBuilder builder)
        {
            Assembly[] assemblies =
            {
                typeof(App).Assembly,
                typeof(IUpdateService).Assembly,
                typeof(Resolver).Assembly
            };

            builder.RegisterAssemblyTypes(assemblies)
                .Where(type => HasOwnInterface(type) && IsService(type))
                .As(type => type.GetInterfaces().Where(i => i.Name == "I" + type.Name))
                .SingleInstance()
                .PreserveExistingDefaults();

            // Repositories that open their own unit of work: a new one for each use, which the
            // caller disposes.
            builder.RegisterAssemblyTypes(assemblies)
                .Where(type => HasOwnInterface(type) && IsRepository(type))
                .As(type => type.GetInterfaces().Where(i => i.Name == "I" + type.Name))
                .ExternallyOwned()
                .PreserveExistingDefaults();
            builder.RegisterGeneric(typeof(DisposableRepository<>)).As(typeof(IDisposableRepository<>)).ExternallyOwned();

            builder.RegisterType<AutofacResolver>().As<IResolver>().SingleInstance();
            // One navigator for both of its interfaces.
            builder.RegisterType<Navigator2>().As<INavigator, IStickyHeaderNavigator>().SingleInstance();
            builder.RegisterType<MessagingCenterWrapper>().As<IMessenger>().SingleInstance();
            // An update carries the user's own portfolios and the product statistics over from the
            // database that its copy replaces.
            builder.Register(c =>
            {
                var importer = new DatabaseDataImporter(c.Resolve<IFileSystem>(), c.Resolve<ISQLiteConnectionFactory>());
                importer.RegisterSourceDatabase(c.Resolve<ISQLiteConnectionProvider>().GetDatabaseFilePath());
                importer.RegisterImportPart(new PortfoliosWithContentsImporter());
                importer.RegisterImportPart(new ProductStatisticsImporter());
                return importer;
            }).As<IImporter>().SingleInstance();
            builder.Register(c => new DatabaseInitializer(Device.RuntimePlatform)).As<IDatabaseInitializer>().SingleInstance();
            builder.RegisterType<NotificationsServiceProxy>().As<INotificationServiceProxy>().SingleInstance();
            builder.RegisterType<Md5NewsVideoProvider>().As<DRAVEVIO.DRASALIN.CommunicationModel.Interfaces.INewsVideoHashProvider>().SingleInstance();
            builder.RegisterType<BusinessNavElementStrategyFactory>().As<SubViews.Business.DataPreparation.Factories.IBusinessNavElementsStrategyFactory>().SingleInstance();
            builder.RegisterDecorator<UrlGeneratorWithUtm, IUrlGenerator>();
            builder.Register(c => new WindowSoftInputModeChanger(Current)).As<IWindowSoftInputModeChanger>();

            builder.RegisterType<TopBarViewModel>().AsSelf().SingleInstance();
            builder.RegisterType<HamburgerViewContext>().AsSelf().As<IHamburgerContext>().SingleInstance();
            builder.RegisterType<FullTextSearchEventsHolder>().AsSelf().SingleInstance();
            builder.RegisterType<GoogleAnalyticsReliableClient>().AsSelf().SingleInstance();

            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource(type => assemblies.Contains(type.Assembly)));
        }

        private static bool IsRepository(Type type) =>
            typeof(IDisposable).IsAssignableFrom(type) &&
            type.GetConstructors().Any(c => c.GetParameters().Any(p => p.ParameterType == typeof(IUnitOfWorkFactory)));

        private static bool HasOwnInterface(Type type) => type.GetInterfaces().Any(i => i.Name == "I" + type.Name);

        /// <summary>
        /// Screens, units of work and the repositories made for one unit of work are not services.
        /// </summary>
        private static bool IsService(Type type) =>
            !typeof(BindableObject).IsAssignableFrom(type) &&
            !typeof(IDisposable).IsAssignableFrom(type) &&
            !type.GetConstructors().Any(c => c.GetParameters().Any(p => p.ParameterType == typeof(IUnitOfWork) || p.ParameterType == typeof(IAsyncUnitOfWork)));

        /// <summary>
        /// The static gateways of the common part and the mappings, which nothing else sets up. The
        /// senders are ready before the platform head starts their workers; what they post goes out
        /// once the network gateway is set up after the database.
        /// </summary>
        private static void InitializeGateways()
        {
            // The services' mapper first: their mapping extensions keep the mapper that they find
            // on first use.
            Services.Utilities.MappingBootstrapper.InitializeMappings();
            MappingBootstrapper.InitializeMappings();

            PathManagerGateway._initialize(Resolver.Resolve<IPathManager>());
            FileSystemGateway._initialize(new FileSystemGatewayService());

            // The senders share one semaphore, so only one of them posts at a time.
            SemaphoreSlim senderSemaphore = new SemaphoreSlim(1, 1);
            GaSenderGateway.Initialize(new DefaultGaReliableSenderFactory(senderSemaphore, NetworkManagerGateway.IsConnected));
            ErrorSenderGateway._initialize(new DefaultJsonReliableSenderFactory<ErrorTrackData>(() => Resolver.Resolve<IUrlGenerator>().GetErrorTracingUrl(), "errortrace", senderSemaphore, NetworkManagerGateway.IsConnected));
            DownStatSenderGateway._initialize(new DefaultJsonReliableSenderFactory<DownStatDto>(() => Resolver.Resolve<IUrlGenerator>().GetDownloadStatUrl(), "downstat", senderSemaphore, NetworkManagerGateway.IsConnected));
        }

        /// <summary>
        /// The gateways over this container's services that read the user's settings, so they need
        /// the database.
        /// </summary>
        private static void InitializeServiceGateways()
        {
            NetworkManagerGateway._initialize(Resolver.Resolve<INetworkGatewayService>());
            AuthenticationManagerGateway.Initialize(Resolver.Resolve<IAuthGatewayService>());
            DownloadStatGateway._initialize(Resolver.Resolve<PortableDownStatsServiceFactory>());
        }

        #endregion
    }
}
