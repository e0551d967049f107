/*
 * Hosts the Xamarin.Forms application on Android and connects it to platform events. On first
 * creation, while App.IsAppSet is false, OnCreate initializes Firebase, the display density,
 * Forms, ZXing and the asset manager. It then builds the Autofac container through SetIoc,
 * publishes the container through Resolver, and attaches the global exception handlers before
 * loading App with any crash text and notification from the launch intent. OnNewIntent routes
 * login and logout deep links, download-notification actions, alert and push-to-update
 * notifications, and file imports. HandleImportedFile copies shared content into the data
 * directory for the document service; when storage permission must first be requested, it parks
 * the intent, and OnRequestPermissionsResult retries it. An unhandled Android exception is written
 * to a file that GetExceptionText reads and deletes on the next start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views.InputMethods;
using VelbeVik;
using VelbeVik.Base;
using VelbeVik.Base.Drawable;
using VelbeVik.IoCImplementations;
using VelbeVik.Navigator;
using VelbeVik.Services.AppCenterImp;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Browser;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download.DownloadManager;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Notification;
using VelbeVik.Services.ProgressReporter;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.AutofacResolver;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Messaging;
using VelbeVik.Utilities.Messaging.Templates;
using VelbeVik.VmServices.Rate;
using Android;
using App1.IoCImplementations;
using App1.IoCImplementations.DownloadManager;
using Autofac;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Com.Appsflyer;
using Firebase;
using Firebase.Iid;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Android;
using ZXing.Net.Mobile.Forms.Android;
using VelbeVik.Services.AppCenterImp;
using VelbeVik.Services.Calendar;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Network;
using VelbeVik.Services.Phone;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Mail;

namespace App1
{
    /// <summary>
    /// SingleTask makes a relaunch deliver its intent to OnNewIntent on the running instance, and
    /// the listed configuration changes keep rotation from recreating the activity and rerunning
    /// OnCreate.
    /// </summary>
    [Activity(
        WindowSoftInputMode = Android.Views.SoftInput.AdjustPan,
        Name = "com.dravevio.connect.MainActivity",
        Label = "VelbeVik",
        ConfigurationChanges =ConfigChanges.Orientation|ConfigChanges.ScreenSize,
        LaunchMode = LaunchMode.SingleTask,
        Exported = false)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { "android.intent.category.MULTIWINDOW_LAUNCHER" })]
    public class MainActivity : FormsAppCompatActivity
    {
        // Read from the display metrics inside the first-run branch of OnCreate and exposed
        // statically, so it stays 0 until that branch has run.
        public static float Density { get; private set; }

        // Passed to RequestPermissions and matched in OnRequestPermissionsResult to tell the
        // storage request apart from requests made by the permission plugins.
        private const int StoragePermissionsRequestId = 10;
        // Scheme of content-provider URIs, compared both by the import trigger checks and by
        // FileNameFromUriNewerWay before it queries the provider.
        private const string ImportExternalFileIntentScheme = "content";
        // Assigned only in the first-run branch, so when OnCreate runs with App.IsAppSet already
        // true, App receives null here.
        private IContainer _container;
        private readonly string[] _permissions =
        {
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.WriteExternalStorage
        };

        // The import intent waiting for the storage permission answer; only one is kept, so a
        // second import requested before the answer replaces the first.
        private Intent _importedFilesIntent;

        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Runs before anything else so that plugins relying on the current activity see this
            // instance.
            CrossCurrentActivity.Current.Init(this, bundle);

            // The whole setup block is skipped when App.IsAppSet is true, so the container is not
            // rebuilt and the event handlers below are not attached a second time.
            if (!App.IsAppSet)
            {
                // Initialize Firebase
                try
                {
                    // A Firebase failure is only reported, and startup continues;
                    // RegisterPushToken later catches any resulting failure on its own.
                    FirebaseApp.InitializeApp(this);
                }
                catch (System.Exception e)
                {
                    ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), e.ToString()));
                }

                var displayMetrics = new DisplayMetrics();
                WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
                Density = displayMetrics.Density;

                // Forms must be initialized before LoadApplication and before MessagingCenter or
                // Device are used further down.
                Forms.Init(this, bundle);
                ZXing.Net.Mobile.Forms.Android.Platform.Init();
                FileSystem.AssetManager = Assets;

                //### IOC Builder & Resolver ###
                var builder = new ContainerBuilder();

                // Besides registering types, SetIoc creates the GraphicsHelper and initializes
                // DrawableItemFactory with it as a side effect.
                SetIoc(builder);

                var container = builder.Build();
                // Every Resolver.Resolve call in this class, including those in OnResume, OnStart
                // and the exception handlers, depends on this line having run.
                Resolver.SetResolver(new AutofacResolver(container));
                _container = container;

                // The first handler writes the crash file for the next start; the second shows a
                // popup offering to mail the details.
                AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

                SubscribeOnNavigationChanged();

                // Token registration waits until the app reports it is fully loaded, because it
                // resolves the notification service through Resolver.
                AppRuntimeSettings.OnFullyAppLoaded += async (sender, args) =>
                {
                    await RegisterPushToken();
                };

                Resolver.Resolve<AppCenterService>().Start();
            }

            // Read before LoadApplication so App gets the previous run's crash text; the file is
            // deleted on read, so it is handed over once.
            var exceptionText = GetExceptionText();

            ConnectNotification connectNotification = null;

            // A notification launch puts its type, title and message in extras; Enum.TryParse
            // fails on a missing or unknown type (null included), and the title and message are
            // then dropped.
            if (Intent.Extras != null)
            {
                var typeString = Intent.Extras.GetString("NotificationType");
                var title = Intent.Extras.GetString("Title");
                var message = Intent.Extras.GetString("Message");

                if (Enum.TryParse(typeString, out NotificationType type))
                {
                    connectNotification = new ConnectNotification(type, title, message);
                }
            }

            LoadApplication(new App(exceptionText, _container, connectNotification));
            // Runs after LoadApplication, so the Forms application already exists when the system
            // navigation manager is set up.
            SysNavgationManager.SetUp();

            // Imports on a content URI, or on ACTION_VIEW with a MIME type; Equals with a null
            // Action is false, so intents without an action only match through the scheme check.
            if ((Intent.Scheme?.Equals(ImportExternalFileIntentScheme) ?? false) ||
                (Intent.ActionView.Equals(Intent.Action) && !string.IsNullOrEmpty(Intent.Type)))
            {
                await HandleImportedFile(Intent);
            }

            // Runs on every OnCreate after LoadApplication and reads its key from the
            // configuration store through a unit of work.
            InitializeAppsFlyer();
        }

        // With SingleTask, intents aimed at the running activity, such as deep links and
        // notification taps, arrive here instead of in OnCreate.
        protected override async void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            if (!string.IsNullOrEmpty(intent.DataString))
            {

                // Matched by substring on the app's own scheme, and the login pattern is tested
                // first; a login link lacks the triple slash, so it never reaches the logout
                // branch.
                if (intent.DataString.Contains("com.dravevio.connect://login"))
                {
                    await HandleLogin(intent);
                }
                else if (intent.DataString.Contains("com.dravevio.connect:///"))
                {
                    HandleLogout();
                }
            }

            ConnectNotification connectNotification = null;

            // The download notification keys are checked in this order, and the first present key
            // ends handling with return, so such an intent never reaches the notification or
            // import handling below.
            if (intent.Extras != null)
            {
                if(intent.Extras.ContainsKey("DOWNLOADMANAGER"))
                {
                    await Resolver.Resolve<INavigator>().ShowRootView(NavigationTypeKey.Library, null);
                    return;
                }
                if (intent.Extras.ContainsKey("CANCEL"))
                {
                    var id = intent.Extras.GetInt("CANCEL");
                    // The id is looked up in the current queue; if the download has already left
                    // the queue, nothing is aborted.
                    var fileToCancel = CrossDownloadManager.Current.Queue.FirstOrDefault(file => file.Id == id);

                    if (fileToCancel != null)
                        CrossDownloadManager.Current.Abort(fileToCancel);
                    return;
                }
                if (intent.Extras.ContainsKey("PAUSE"))
                {
                    var id = intent.Extras.GetInt("PAUSE");
                    var fileToPause = CrossDownloadManager.Current.Queue.FirstOrDefault(file => file.Id == id);

                    if (fileToPause != null)
                        CrossDownloadManager.Current.PauseDownload(fileToPause);
                    return;
                }
                if (intent.Extras.ContainsKey("RESUME"))
                {
                    var id = intent.Extras.GetInt("RESUME");
                    var fileToResume = CrossDownloadManager.Current.Queue.FirstOrDefault(file => file.Id == id);

                    if (fileToResume != null)
                        CrossDownloadManager.Current.ResumeDownload(fileToResume);
                    return;
                }

                var typeString = intent.Extras.GetString("NotificationType");
                var title = intent.Extras.GetString("Title");
                var message = intent.Extras.GetString("Message");

                if (Enum.TryParse(typeString, out NotificationType type))
                {
                    connectNotification = new ConnectNotification(type, title, message);
                }
            }

            if (connectNotification != null)
            {
                if (connectNotification.NotificationType == NotificationType.Alert)
                {
                    var navigator = Resolver.Resolve<INavigator>();

                    // Polls every 100 ms, with no timeout, until the navigator is idle and a view
                    // is showing, so the alert does not appear during startup or an ongoing
                    // navigation.
                    var busy = true;
                    while (busy)
                    {
                        if (!navigator.IsBusy && navigator.CurrentView != NavigationTypeKey.None)
                        {
                            busy = false;
                        }
                        else
                        {
                            await Task.Delay(100);
                        }
                    }

                    await Resolver.Resolve<IPopupManager>().DisplayAlert(connectNotification.Title, connectNotification.Message, "OK");
                }

                if (connectNotification.NotificationType == NotificationType.PushToUpdate)
                {
                    var updateService = Resolver.Resolve<IUpdateService>();

                    // Push-to-update is ignored while an update is already running; the progress
                    // reporter is shown only for the time the availability data is refreshed.
                    if (!updateService.IsDuringUpdate)
                    {
                        Resolver.Resolve<IProgressReporterService>().Enable();
                        await updateService.RefreshContentAvailableDataAsync();

                        var updateData = updateService.ContentAvailableData;

                        Resolver.Resolve<IProgressReporterService>().Disable();

                        // The update view opens when either the content or at least one document
                        // has an update; otherwise the notification's title is shown with a
                        // localized no-update message.
                        if (updateData.ContentUpdateAvailable || updateData.DocumentUpdates.Any())
                        {
                            await Resolver.Resolve<INavigator>().ShowView(NavigationTypeKey.UpdateAvailable, updateData);
                        }
                        else
                        {
                            await Resolver.Resolve<IPopupManager>().DisplayAlert(connectNotification.Title, "Notification_Application_No_Need_to_Update".Localize(), "OK");
                        }
                    }
                }
            }

            // Same import trigger as in OnCreate, evaluated against the new intent rather than the
            // activity's original Intent.
            if ((intent.Scheme?.Equals(ImportExternalFileIntentScheme) ?? false) ||
                (Intent.ActionView.Equals(intent.Action) && !string.IsNullOrEmpty(intent.Type)))
            {
                await HandleImportedFile(intent);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            var browserService = Resolver.Resolve<IBrowserService>();

            // Coming back from a browser opened for login without a login deep link completes the
            // pending login with false. Android delivers OnNewIntent before OnResume, and
            // HandleLogin returns at its await on the sync, so the IsSyncingUserData check keeps
            // an arriving login from being completed as failed.
            if (browserService.BrowserOpened)
            {
                browserService.BrowserOpened = false;

                if (!Resolver.Resolve<ILoginService>().IsSyncingUserData)
                    browserService.HandleLoginTcs(false);
            }
        }

        // Called from OnCreate, OnNewIntent and the permission callback; a null intent, as when no
        // import was parked, does nothing.
        public async Task HandleImportedFile(Intent intent)
        {
            if (intent == null)
            {
                return;
            }

            var navigator = Resolver.Resolve<INavigator>();
            // Imports are refused while a crossword or word-search view is showing, with the same
            // error alert used for unreadable files.
            if (navigator.CurrentView == NavigationTypeKey.CrossWord ||
                navigator.CurrentView == NavigationTypeKey.CrossWordStart ||
                navigator.CurrentView == NavigationTypeKey.WordSearch ||
                navigator.CurrentView == NavigationTypeKey.WordSearchStart
            )
            {
                await Resolver.Resolve<IPopupManager>().DisplayAlert(
                    "Import_Document_Error_Title".Localize(),
                    "Import_Document_Error_Message".Localize(),
                    "OK");
                return;
            }

            // Only read permission is checked, although both storage permissions are requested;
            // the intent is parked for OnRequestPermissionsResult.
            if (ContextCompat.CheckSelfPermission(
                    this, Manifest.Permission.ReadExternalStorage) ==
                Permission.Denied)
            {
                ActivityCompat.RequestPermissions(this,
                    _permissions,
                    StoragePermissionsRequestId);

                _importedFilesIntent = intent;
            }
            else
            {
                try
                {
                    // The document service takes a file path, so the content stream is first
                    // copied into the app's data directory under the provider's display name.
                    var stream = ContentResolver.OpenInputStream(intent.Data);

                    var folderPath = ApplicationInfo?.DataDir;
                    // Path.GetFileName drops any directory part of the provider's name, and with
                    // "." and ".." rejected, the combined path stays directly under DataDir.
                    var fileName = Path.GetFileName(GetFileNameFromUri(ContentResolver, intent.Data));

                    if (!string.IsNullOrEmpty(folderPath) && !string.IsNullOrEmpty(fileName) &&
                        fileName != "." && fileName != "..")
                    {
                        var filePath = Path.Combine(folderPath, fileName);
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }

                        var fileStream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite);

                        // Copies in 2048-byte chunks; disposing the reader and writer also closes
                        // the input and output streams, so the copy is complete and closed before
                        // ImportExternalFile opens it.
                        using (var reader = new BinaryReader(stream))
                        {
                            using (var writer = new BinaryWriter(fileStream))
                            {
                                var buffer = new byte[2048];
                                int count;
                                while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    writer.Write(buffer, 0, count);
                                }
                            }
                        }

                        // The callback opens the Import view; the temporary copy is deleted only
                        // after the import call returns.
                        await Resolver.Resolve<IDocumentService>()
                            .ImportExternalFile(filePath, () => navigator.ShowView(NavigationTypeKey.Import));

                        File.Delete(filePath);
                    }
                    else
                    {
                        await Resolver.Resolve<IPopupManager>().DisplayAlert(
                            "Import_Document_Error_Title".Localize(),
                            "Import_Document_Error_Message".Localize(),
                            "OK");
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // For files under Android/data/* path we need to read directly from that path.
                    // Content resolver cannot read that path.
                    // Android does not allow running app to directly access other app's private storage.
                    // Android will throw UnauthorizedAccessException for such paths.

                    try
                    {
                        // Falls back to the URI's own path, which works only for URIs whose path
                        // is a real file path; a missing file ends in the error alert.
                        await Resolver.Resolve<IDocumentService>()
                            .ImportExternalFile(intent.Data.Path, () => navigator.ShowView(NavigationTypeKey.Import));
                    }
                    catch (FileNotFoundException)
                    {
                        await Resolver.Resolve<IPopupManager>().DisplayAlert(
                            "Import_Document_Error_Title".Localize(),
                            "Import_Document_Error_Message".Localize(),
                            "OK");
                    }
                }
            }
        }

        // On API 27 (O_MR1) and below, only the display-name query is used; on newer versions, the
        // _data lookup is tried first and, when it returns null, the display-name query is used.
        private string GetFileNameFromUri(ContentResolver resolver, Android.Net.Uri uri)
        {
            if (uri == null)
            {
                return string.Empty;
            }

            if ((int)Build.VERSION.SdkInt <= (int)BuildVersionCodes.O_MR1)
            {
                return FileNameFromUriOlderWay(resolver, uri);
            }
            else
            {
                return FileNameFromUriNewerWay(resolver, uri) ?? FileNameFromUriOlderWay(resolver, uri);
            }
        }

        // Returns the provider's _display_name, or an empty string when the column is missing or
        // the cursor is empty, which HandleImportedFile turns into the error alert.
        private static string FileNameFromUriOlderWay(ContentResolver resolver, Android.Net.Uri uri)
        {
            Android.Database.ICursor cursor = null;
            try
            {
                cursor = resolver.Query(uri, null, null, null, null);
                if (cursor != null)
                {
                    // If the provider lacks _display_name, nameIndex is -1, and an empty cursor
                    // makes MoveToFirst false. Either case falls through to an empty name.
                    int nameIndex = cursor.GetColumnIndex("_display_name");
                    if (nameIndex >= 0 && cursor.MoveToFirst())
                        return cursor.GetString(nameIndex);
                }
            }
            finally
            {
                cursor?.Close();
            }

            return string.Empty;
        }

        // For content URIs, prefers the _data column over _display_name, parses the value as a URI
        // and keeps the text after the last '/'. For example, _data
        // "/storage/emulated/0/Download/a.pdf" yields "a.pdf", and a bare display name "a.pdf" has
        // no slash and is returned as is. Null only when neither column holds a value; non-content
        // URIs skip the query and use their own path.
        private static string FileNameFromUriNewerWay(ContentResolver resolver, Android.Net.Uri uri)
        {
            if (uri.Scheme != null && uri.Scheme.Equals(ImportExternalFileIntentScheme))
            {
                var cursor = resolver.Query(uri, null, null, null, null);
                try
                {
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        var dataIndex = cursor.GetColumnIndex("_data");
                        if (dataIndex == -1)
                            dataIndex = cursor.GetColumnIndex("_display_name");
                        var data = dataIndex >= 0 ? cursor.GetString(dataIndex) : null;

                        if (data != null)
                            uri = Android.Net.Uri.Parse(data);
                        else
                            return null;
                    }
                }
                finally
                {
                    cursor?.Close();
                }
            }

            var path = uri.Path;
            int cut = path.LastIndexOf('/');
            if (cut != -1)
            {
                path = path.Substring(cut + 1);
            }

            return path;
        }

        // Reads the current Firebase token and skips registration when it is blank; every
        // exception is reported and swallowed, because the caller is a fire-and-forget event
        // lambda.
        private static async Task RegisterPushToken()
        {
            try
            {
                var token = FirebaseInstanceId.Instance.Token;

                if (!string.IsNullOrWhiteSpace(token))
                {
                    // The proxy is resolved and cast to INotificationService to reach
                    // UpdatePushToken.
                    var notificationService = (INotificationService)Resolver.Resolve<INotificationServiceProxy>();
                    await notificationService.UpdatePushToken(token);
                }
            }
            catch (System.Exception e)
            {
                ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), e.ToString()));
            }
        }

        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The permissions plugin and the base class receive every result before the storage
            // retry and the QR forwarding below.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == StoragePermissionsRequestId)
            {
                var allPermissionsGranted = true;
                // A single refusal cancels the retry; an empty grantResults leaves the flag true,
                // and HandleImportedFile then checks the permission again itself.
                foreach (var permission in grantResults)
                {
                    if (permission != Permission.Granted)
                    {
                        allPermissionsGranted = false;
                    }
                }

                // The parked import is retried once the permissions are granted.
                if (allPermissionsGranted)
                {
                    await HandleImportedFile(_importedFilesIntent);
                }
            }

            // Results are forwarded to ZXing's handler only while the QR scan view is current.
            if (Resolver.Resolve<INavigator>().CurrentView == NavigationTypeKey.QrScan)
            {
                PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Called on every start, but the senders start only once the app is set up, matching
            // StopPeriodicSenders in OnStop.
            SysNavgationManager.NotifyAppResumed();

            if (!App.IsAppSet)
                return;
            StartPeriodicSenders();
        }

        protected override void OnStop()
        {
            base.OnStop();
            StopPeriodicSenders();
        }

        private static string GetExceptionText()
        {
            // Same folder and file name that AndroidEnvironmentOnUnhandledExceptionRaiser writes
            // to; creating the directory first makes the existence check and the later write
            // succeed on a fresh install.
            var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "tmp");
            Directory.CreateDirectory(path);
            var filepath = Path.Combine(path, "UnhandledException.json");
            if (File.Exists(filepath))
            {
                var exceptionText = File.ReadAllText(filepath);
                File.Delete(filepath);
                return exceptionText;
            }
            else
            {
                return string.Empty;
            }
        }

        // RegisterType entries without SingleInstance give a new object on each resolve, while
        // RegisterInstance entries always hand out the object created here.
        private void SetIoc(ContainerBuilder builder)
        { 
            builder.RegisterType<NetworkManager>().As<INetworkManager>().SingleInstance();
            builder.RegisterType<MailManager>().As<IMailManager>();
            var graphicsHelper = new GraphicsHelper();
            // DrawableItemFactory and the container share this one GraphicsHelper instance.
            DrawableItemFactory._init(graphicsHelper);
            builder.RegisterInstance(graphicsHelper).As<IGraphicsHelper>().SingleInstance();
            builder.RegisterInstance(new ExternalAppOpener()).As<IExternalAppOpener>().SingleInstance();
            builder.RegisterType<CalendarManager>().As<ICalendarManager>();
            builder.RegisterInstance(new PhoneService()).As<IPhoneService>().SingleInstance();
            builder.RegisterType<SQLiteConnectionProvider>().As<ISQLiteConnectionProvider>();
            builder.RegisterInstance(new PathManager()).As<IPathManager>().SingleInstance();
            // FileSystem and the download manager keep a reference to this activity.
            builder.RegisterInstance(new FileSystem(this)).As<IFileSystem>().SingleInstance();
            builder.RegisterType<TitleBarColorService>().As<ITitleBarColorService>();
            builder.RegisterType<FullscreenChecker>().As<IFullscreenChecker>();
            builder.RegisterType<ZipArchiveService>().As<IZipArchiveService>();
            builder.RegisterType<StoreService>().As<IStoreService>();
            builder.RegisterType<AndroidTimer>().As<ITimer>();
            builder.RegisterType<DroidBrowserService>().As<IBrowserService>().SingleInstance();
            builder.RegisterType<DroidAppRuntimeInformation>().As<IAppRuntimeInformation>();
            builder.RegisterType<ImageService>().As<IImageService>();
            builder.RegisterType<FileSupportInfoService>().As<IFileSupportInfoService>();
            builder.RegisterType<AppCenterServiceDroid>().As<AppCenterService>().SingleInstance();
            builder.RegisterType<BranchServiceDroid>().As<BranchService>();
            builder.RegisterInstance(new DownloadManagerImplementation(this)).As<IDownloadManager>();
        }

        private void SubscribeOnNavigationChanged()
        {
            // Hides the soft keyboard on each NavigatedBack message; the sender type IMessenger
            // must match the one the publisher uses, or the callback never fires.
            MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.NavigatedBack.ToString(), sender =>
            {
                var inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
                if (inputMethodManager != null && CurrentFocus != null)
                    inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            });
        }

        // Offers a dismiss button and a send-details button in an action sheet; it is shown
        // through Device.BeginInvokeOnMainThread because unobserved task exceptions are raised off
        // the UI thread.
        private void ShowExceptionPopup(string title, string body, string buttonText, string exceptionInfo)
        {
            var popupManager = Resolver.Resolve<IPopupManager>();
            var dismissButton =
                new PopupButton(buttonText);

            var sendErrorDetailsButton = new PopupButton("ErrorPage_SendDetails".Localize(),
                async () =>
                {
                    await SendExceptionDetails(exceptionInfo);
                });

            var cancelButton = new PopupButton("MessageBox_Cancel_Button".Localize());

            Device.BeginInvokeOnMainThread(async () =>
            {
                await popupManager.DisplayActionSheet(
                    body,
                    cancelButton,
                    null,
                    new[]
                    {
                        dismissButton,
                        sendErrorDetailsButton
                    });
            });
        }

        // Mails the exception text, appended to the localized body, to the localized contact
        // address; the result is always true.
        private async Task<bool> SendExceptionDetails(string exceptionInfo)
        {
            var subject = "Share_Debug_Log_Subject".Localize();
            var body = "Share_Debug_Log_Body".Localize() +
                       "\n\n" +
                       exceptionInfo;


            var contact = "Share_Debug_Log_Contact".Localize();
            await Resolver.Resolve<IMailManager>().ComposeMail(new[] { contact }, null, subject, body);

            return true;
        }

        // Reports the crash and overwrites UnhandledException.json with a version line followed by
        // the exception. Leaving Handled false lets the process terminate, and the rating service
        // records the crash after the file is already written.
        private static void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), e.Exception.ToString()));
            var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "tmp");
            Directory.CreateDirectory(path);
            using (StreamWriter outputFile = new StreamWriter(Path.Combine(path, "UnhandledException.json"), false))
            {
                outputFile.WriteLine("Android" + ", Application version " + NetworkManager.GetVersionS());
                outputFile.Write(e.Exception.ToString());
            }
            e.Handled = false;

            Resolver.Resolve<IRateRequestService>().SaveAppCrashedInfo();
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // The exception is reported but not marked as observed here; the user is then offered
            // the details by mail.
            ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), "UNOBSERVED EXCEPTION" + e.Exception));
            var title = "Exception_Unhandled".Localize();
            var body = "Exception_Unhandled_Message".Localize();
            var dismissButtonText = "Error_Ok".Localize();

            ShowExceptionPopup(title, body, dismissButtonText, e.Exception.ToString());
        }

        // Started from OnStart and stopped from OnStop, so the analytics, error and download
        // statistics workers run only while the activity is visible.
        private static void StartPeriodicSenders()
        {
            GaSenderGateway.StartWorker();
            ErrorSenderGateway.StartWorker();
            DownStatSenderGateway.StartWorker();
        }

        private static void StopPeriodicSenders()
        {
            GaSenderGateway.StopWorker();
            ErrorSenderGateway.StopWorker();
            DownStatSenderGateway.StopWorker();
        }

        private static async Task HandleLogin(Intent intent)
        {
            var loginService = Resolver.Resolve<ILoginService>();

            var deepLinkUri = new System.Uri(intent.DataString);
            var browserService = Resolver.Resolve<IBrowserService>();
            // A login not started through the browser service's completion source is treated as
            // started from the settings page.
            var isUserLoggingFromSettingsPage = !browserService.WasLastOpenUriRanWithTaskCompletionSource;
            var loginResult = loginService.CreateLoginResult(deepLinkUri);
            // The login result is built from the deep-link URI and saved and synced before the
            // pending login task is completed with true.
            await loginService.SaveAndSyncUserData(loginResult, isUserLoggingFromSettingsPage);
            browserService.HandleLoginTcs(true);

            // Only a login from the settings page continues to the UserQuiz view.
            if (isUserLoggingFromSettingsPage)
            {
                var navigator = Resolver.Resolve<INavigator>();
                await navigator.ShowView(NavigationTypeKey.UserQuiz, true);
            }  
        }

        private static void HandleLogout()
        {
            var popupManager = Resolver.Resolve<IPopupManager>();
            // Shows the logout confirmation without awaiting it, so OnNewIntent goes on at once.
            popupManager.DisplayAlert(new LogoutSuccessfulMessage());
        }

        private void InitializeAppsFlyer()
        {
           
            // The unit of work is disposed after the configuration read; a missing row or an empty
            // value falls back to the literal key written in this method.
            using(IUnitOfWork uow = Resolver.Resolve<IUnitOfWorkFactory>().Create()) {

                var repo = new AppConfigRepository(uow);
                AppConfiguration conf = repo.GetByKey(AppConfigKey.AppsFlyerDevKey);

                AppsFlyerLib.Instance.StartTracking(Application, string.IsNullOrEmpty(conf?.Value) ? 
                    "YOUR_APPSFLYER_DEV_KEY" : conf.Value); 
            }
        }
    }
}
