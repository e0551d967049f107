/*
 * Hosts the Xamarin.Forms app on Android and routes everything the OS delivers to this activity
 * into the shared services resolved from the container. OnCreate registers the Android
 * implementations, loads the App with any crash text left by the previous run, and decodes a
 * notification from the launch extras. OnNewIntent handles later intents: download-manager
 * actions, login and logout callbacks, notifications and imported files. Imported files that need
 * storage permission are held in a field until OnRequestPermissionsResult reports a grant. The
 * unhandled-exception handler writes a text file that GetExceptionText reads and deletes on the
 * next launch, and OnStart and OnStop start and stop the periodic sender workers.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Android.IoCImplementations;
using VelbeVik.Android.IoCImplementations.DownloadManager;
using VelbeVik.IoCImplementations;
using App1;
using App1.IoCImplementations;
using VelbeVik.Base;
using VelbeVik.Base.Drawable;
using VelbeVik.Navigator;
using VelbeVik.Services.AppCenterImp;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Browser;
using VelbeVik.Services.Calendar;
using VelbeVik.Services.Download.DownloadManager;
using VelbeVik.Services.Document;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Phone;
using VelbeVik.Services.ProgressReporter;
using VelbeVik.Services.Push;
using VelbeVik.Services.Share;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Messaging;
using VelbeVik.Utilities.Messaging.Templates;
using VelbeVik.VmServices.Rate;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Autofac;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using ContextCompat = AndroidX.Core.Content.ContextCompat;
using Environment = System.Environment;
using FileMode = System.IO.FileMode;
using FileSystem = App1.IoCImplementations.FileSystem;
using Log = Android.Util.Log;
using NotificationType = VelbeVik.Services.Notification.NotificationType;
using Stream = System.IO.Stream;
#endregion

namespace VelbeVik.Android
{
	[Activity(WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = LaunchMode.SingleTop, Exported = false, Name = "com.dravevio.connect.MainActivity", Label = "VelbeVik", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		#region Fields

		/// <summary>
		/// Request code for the storage permission prompt; OnRequestPermissionsResult compares
		/// against it to know the grant belongs to a pending file import.
		/// </summary>
		private const int StoragePermissionsRequestId = 10;
		private readonly string[] _permissions = { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };
		private const string ImportExternalFileIntentScheme = "content";
		/// <summary>
		/// Intent whose import waits for the storage permission result; it is replaced by each new
		/// request and read in OnRequestPermissionsResult.
		/// </summary>
		private Intent _importedFilesIntent;

		#endregion

		#region Events

		/// <summary>
		/// Screen density taken from the display metrics during first-time setup in OnCreate; it
		/// stays 0 until that block has run.
		/// </summary>
		public static float Density { get; private set; }

		/// <summary>
		/// Platform libraries are initialised before the container is built. The builder is passed
		/// to App, so every Android registration must be added in SetIoc before LoadApplication
		/// runs.
		/// </summary>
		protected override async void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			ZXing.Net.Mobile.Forms.Android.Platform.Init();
			Forms.Init(this, bundle);
			Xamarin.Essentials.Platform.Init(this, bundle);

			ContainerBuilder builder = new ContainerBuilder();
			SetIoc(builder);
			
			// Text saved by the unhandled-exception handler during an earlier run, or empty;
			// reading it also deletes the file, so it reaches App only once.
			string jsonString = GetExceptionText();

			ConnectNotification connectNotification = null;
			if (Intent?.Extras != null)
			{
				string notificationType = Intent.Extras.GetString("NotificationType");
				string title = Intent.Extras.GetString("Title");
				string message = Intent.Extras.GetString("Message");
				string urlTitle = Intent.Extras.GetString("UrlTitle");
				string urlLink = Intent.Extras.GetString("UrlLink");
				string products = Intent.Extras.GetString("Products");

				var notificationProducts = new List<MassNotificationsProduct>();
				if (!string.IsNullOrEmpty(products))
				{
					// Products arrive as a JSON array string; a missing or empty extra leaves an
					// empty list rather than null.
					notificationProducts = JsonConvert.DeserializeObject<List<MassNotificationsProduct>>(products);
				}

				// Enum.TryParse accepts a member name or a numeric string; a null or unknown type
				// leaves connectNotification null, so no notification is passed to App or tracked.
				if (Enum.TryParse(notificationType, out NotificationType notificationTypeNum))
				{
					connectNotification = new ConnectNotification(notificationTypeNum, title, message, urlTitle, urlLink, notificationProducts);
				}
			}

			LoadApplication(new App(jsonString, builder, connectNotification));

			if (connectNotification != null)
			{
				// Resolved only after LoadApplication, once App has received the builder.
				Resolver.Resolve<ITrackingService>().TrackEvent(EventsToTrack.NotificationOpenedFromTray.GetDescription());
			}

			// One-time process setup runs only while App.IsAppSet is false, so the global
			// exception handlers and the navigation subscription are not added a second time.
			if (!App.IsAppSet)
			{
				DisplayMetrics metrics = new DisplayMetrics();
				WindowManager?.DefaultDisplay?.GetMetrics(metrics);
				Density = metrics.Density;
				FileSystem.AssetManager = Assets;
				AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;
				TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

				SubscribeOnNavigationChanged();

				Resolver.Resolve<AppCenterService>().Start();
			}
			SysNavgationManager.SetUp();

			// A file import is triggered by a content-scheme intent, or by an ACTION_VIEW intent
			// that carries a MIME type.
			if (Intent?.Scheme?.Equals(ImportExternalFileIntentScheme) is true ||
				Intent.ActionView.Equals(Intent?.Action) && !string.IsNullOrEmpty(Intent.Type))
			{
				await HandleImportedFile(Intent);
			}
		}

		/// <summary>
		/// Runs for intents delivered to the existing SingleTop activity. The steps run in order
		/// and are not exclusive, so one intent can trigger a download action, a login or logout
		/// callback, a notification and a file import.
		/// </summary>
		protected override async void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);

			await HandleDownloadManagerActions(intent);

			if (!string.IsNullOrEmpty(intent?.DataString))
			{
				// DataString is matched by substring: the login callback prefix is checked before
				// the bare scheme root used for logout.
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
			if (intent?.Extras != null)
			{
				string notificationType = intent.Extras.GetString("NotificationType");
				string title = intent.Extras.GetString("Title");
				string message = intent.Extras.GetString("Message");
				string urlTitle = intent.Extras.GetString("UrlTitle");
				string urlLink = intent.Extras.GetString("UrlLink");
				string products = intent.Extras.GetString("Products");

				var notificationProducts = new List<MassNotificationsProduct>();
				if (!string.IsNullOrEmpty(products))
				{
					notificationProducts = JsonConvert.DeserializeObject<List<MassNotificationsProduct>>(products);
				}

				if (Enum.TryParse(notificationType, out NotificationType notificationTypeNum))
				{
					connectNotification = new ConnectNotification(notificationTypeNum, title, message, urlTitle, urlLink, notificationProducts);
				}
			}

			if (connectNotification != null)
			{
				// Mass notifications are shown only once navigation is idle and past the splash
				// view; the loop polls every 100 ms until both hold.
				if (connectNotification.NotificationType == NotificationType.MassNotification)
				{
					INavigator navigator = Resolver.Resolve<INavigator>();
					bool busy = true;
					while (busy)
					{
						if (!navigator.IsBusy && navigator.CurrentView != NavigationTypeKey.Splash)
						{
							busy = false;
						}
						else
						{
							await Task.Delay(100);
						}
					}
					Resolver.Resolve<IPopupManager>().DisplayNotification(connectNotification.Title, connectNotification.Message, connectNotification.UrlTitle, connectNotification.UrlLink, connectNotification.Products);
				}

				if (connectNotification.NotificationType == NotificationType.Background)
				{
					IUpdateService updateService = Resolver.Resolve<IUpdateService>();
					// Skipped while an update is already in progress. The progress reporter is
					// enabled only around the refresh of the content-availability data.
					if (!updateService.IsDuringUpdate)
					{
						Resolver.Resolve<IProgressReporterService>().Enable();
						await updateService.RefreshContentAvailableDataAsync();
						ContentAvailableData data = updateService.ContentAvailableData;
						Resolver.Resolve<IProgressReporterService>().Disable();

						// The update popup receives the refreshed data when either content or at
						// least one document update is available; otherwise a localized no-update
						// alert is shown.
						if (data.ContentUpdateAvailable || data.DocumentUpdates.Any())
						{
							await Resolver.Resolve<INavigator>().ShowView(NavigationTypeKey.PushDataUpdatePopup, navigationParameter: data);
						}
						else
						{
							await Resolver.Resolve<IPopupManager>().DisplayAlert(connectNotification.Title, "Notification_Application_No_Need_to_Update".Localize(), "OK");
						}
					}
				}
			}

			if (intent != null)
			{
				if (intent.Scheme?.Equals(ImportExternalFileIntentScheme) is true ||
					Intent.ActionView.Equals(intent.Action) && !string.IsNullOrEmpty(intent.Type))
				{
					await HandleImportedFile(intent);
				}
			}
		}

		/// <summary>
		/// Checks the extras for the download-manager keys in a fixed order: open, cancel, pause,
		/// resume. The first key present is acted on and the rest are ignored.
		/// </summary>
		private static async Task HandleDownloadManagerActions(Intent intent)
		{
			if (intent?.Extras != null)
			{
				if (intent.Extras.ContainsKey(DownloadManagerHelper.OpenDownloadManagerKey))
				{
					await Resolver.Resolve<INavigator>().ShowRootView(NavigationTypeKey.DocumentsDownload);
					return;
				}

				if (intent.Extras.ContainsKey(DownloadManagerHelper.CancelDownloadKey))
				{
					// The extra holds the numeric download id; an id no longer in the queue is
					// ignored.
					int downloadId = intent.Extras.GetInt(DownloadManagerHelper.CancelDownloadKey);
					IDownloadFile file = CrossDownloadManager.Current.Queue.FirstOrDefault(file => file.Id == downloadId);
					if (file != null)
					{
						CrossDownloadManager.Current.Abort(file);
					}
					return;
				}

				if (intent.Extras.ContainsKey(DownloadManagerHelper.PauseDownloadKey))
				{
					int downloadId = intent.Extras.GetInt(DownloadManagerHelper.PauseDownloadKey);
					IDownloadFile file = CrossDownloadManager.Current.Queue.FirstOrDefault(file => file.Id == downloadId);
					if (file != null)
					{
						CrossDownloadManager.Current.PauseDownload(file);
					}
					return;
				}

				if (intent.Extras.ContainsKey(DownloadManagerHelper.ResumeDownloadKey))
				{
					int downloadId = intent.Extras.GetInt(DownloadManagerHelper.ResumeDownloadKey);
					IDownloadFile file = CrossDownloadManager.Current.Queue.FirstOrDefault(file => file.Id == downloadId);
					if (file != null)
					{
						CrossDownloadManager.Current.ResumeDownload(file);
					}
				}
			}
		}

		/// <summary>
		/// Builds a login result from the callback URL, saves and syncs it, then completes the
		/// browser's pending login with true. When the browser was opened without a task completion
		/// source, the login is treated as started from settings and the LoginDone view is shown
		/// before all views refresh.
		/// </summary>
		private static async Task HandleLogin(Intent intent)
		{
			if (!string.IsNullOrEmpty(intent?.DataString))
			{
				Uri callbackUrl = new Uri(intent.DataString);
				IBrowserService browserService = Resolver.Resolve<IBrowserService>();
				bool isUserLoggingFromSettingsPage = !browserService.WasLastOpenUriRanWithTaskCompletionSource;
				ILoginService loginService = Resolver.Resolve<ILoginService>();
				var result = loginService.CreateLoginResult(callbackUrl);
				await loginService.SaveAndSyncUserData(result, isUserLoggingFromSettingsPage);


				browserService.HandleLoginTcs(true);
				INavigator navigator = Resolver.Resolve<INavigator>();
				if (isUserLoggingFromSettingsPage)
				{
					await navigator.ShowView(NavigationTypeKey.LoginDone, navigationParameter: true);
				}
				navigator.RefreshAllViews();
			}
		}

		private static void HandleLogout()
		{
			Resolver.Resolve<IPopupManager>().DisplayAlert(new LogoutSuccessfulMessage());
		}

		/// <summary>
		/// On return from the browser, the pending login is completed with false unless user data
		/// is being synced; the flag is cleared first so this happens once per browser launch.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			// Theme and browser handling need resolved services, so nothing past this point runs
			// before the app is set.
			if (!App.IsAppSet)
			{
				return;
			}

			Colors.IsInTheBackground = false;
			Colors.ReloadAppTheme();
			IBrowserService browserService = Resolver.Resolve<IBrowserService>();
			if (browserService.BrowserOpened)
			{
				browserService.BrowserOpened = false;
				if (!Resolver.Resolve<ILoginService>().IsSyncingUserData)
				{
					browserService.HandleLoginTcs(false);
				}
			}
		}

		/// <summary>
		/// Copies the shared content into the app data directory under its own file name, hands
		/// that copy to the document service, then deletes it. Imports are refused while a document
		/// detail view is open, and deferred when read permission is missing.
		/// </summary>
		private async Task HandleImportedFile(Intent intent)
		{
			if (intent == null)
			{
				return;
			}

			INavigator navigator = Resolver.Resolve<INavigator>();
			if (navigator.CurrentView == NavigationTypeKey.NewsDocumentDetail ||
				navigator.CurrentView == NavigationTypeKey.InstructionsDocumentDetail ||
				navigator.CurrentView == NavigationTypeKey.IndustrialBuildingsDocumentDetail ||
				navigator.CurrentView == NavigationTypeKey.LowVoltageDocumentDetail)
			{
				await Resolver
					.Resolve<IPopupManager>()
					.DisplayAlert("Import_Document_Error_Title".Localize(),
						"Import_Document_Error_Message".Localize(), "OK");
				return;
			}

			if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) == Permission.Denied)
			{
				// The intent is kept so OnRequestPermissionsResult can retry this same import
				// after the user grants access.
				AndroidX.Core.App.ActivityCompat.RequestPermissions(this, _permissions, StoragePermissionsRequestId);
				_importedFilesIntent = intent;
				return;
			}

			try
			{
				if (intent.Data != null)
				{
					Stream uriInputStream = ContentResolver?.OpenInputStream(intent.Data);
					if (uriInputStream == null)
					{
						return;
					}

					string appDataPath = ApplicationInfo?.DataDir;
					// Path.GetFileName keeps only the last segment, so a display name such as
					// "docs/report.pdf" becomes "report.pdf"; "." and ".." are cleared so they
					// fail the check below.
					string fileName = Path.GetFileName(GetFileNameFromUri(ContentResolver, intent.Data));
					if (fileName == "." || fileName == "..")
					{
						fileName = string.Empty;
					}

					if (!string.IsNullOrEmpty(appDataPath) && !string.IsNullOrEmpty(fileName))
					{
						string filePath = Path.Combine(appDataPath, fileName);
						if (File.Exists(filePath))
						{
							// FileMode.CreateNew throws if the file exists, so an earlier copy
							// with the same name is removed first.
							File.Delete(filePath);
						}
						FileStream fileStream = File.Open(filePath, FileMode.CreateNew, FileAccess.ReadWrite);

						using (BinaryReader reader = new BinaryReader(uriInputStream))
						using (BinaryWriter writer = new BinaryWriter(fileStream))
						{
							// Copies in 2048-byte chunks until Read returns 0; disposing the
							// writer also closes the file stream, so the file is complete before
							// it is imported.
							byte[] bytes = new byte[2048];
							int count;

							while ((count = reader.Read(bytes, 0, bytes.Length)) > 0)
							{
								writer.Write(bytes, 0, count);
							}
						}

						await Resolver.Resolve<IDocumentService>().ImportExternalFile(filePath, () => navigator.ShowView(NavigationTypeKey.DocumentSearch));
						// The temporary copy is removed after the import call has finished.
						File.Delete(filePath);
					}
					else
					{
						await Resolver.Resolve<IPopupManager>().DisplayAlert("Import_Document_Error_Title".Localize(), "Import_Document_Error_Message".Localize(), "OK");
					}
				}
			}
			catch (UnauthorizedAccessException)
			{
				try
				{
					// When the copy into the data directory is refused, the import is retried from
					// the URI's own path; a missing file there ends in the same error alert.
					await Resolver.Resolve<IDocumentService>().ImportExternalFile(intent.Data?.Path, () => navigator.ShowView(NavigationTypeKey.DocumentSearch));
				}
				catch (FileNotFoundException)
				{
					await Resolver.Resolve<IPopupManager>().DisplayAlert("Import_Document_Error_Title".Localize(),
						"Import_Document_Error_Message".Localize(), "OK");
				}
			}
		}

		/// <summary>
		/// API 27 (OMr1) and below use only the display-name query. Newer versions try the
		/// path-based lookup first and fall back to the display name when it returns null.
		/// </summary>
		private static string GetFileNameFromUri(ContentResolver resolver, global::Android.Net.Uri uri)
		{
			if (uri == null)
			{
				return string.Empty;
			}

			if (Build.VERSION.SdkInt <= BuildVersionCodes.OMr1)
			{
				return FileNameFromUriOlderWay(resolver, uri);
			}

			return FileNameFromUriNewerWay(resolver, uri) ?? FileNameFromUriOlderWay(resolver, uri);
		}

		private static string FileNameFromUriOlderWay(ContentResolver resolver, global::Android.Net.Uri uri)
		{
			global::Android.Database.ICursor cursor = null;
			try
			{
				cursor = resolver.Query(uri, null, null, null, null);
				if (cursor != null)
				{
					// If the _display_name column is missing or the cursor is empty, the name
					// falls through to empty. The cursor is still closed by the finally block.
					int nameIndex = cursor.GetColumnIndex("_display_name");
					if (nameIndex >= 0 && cursor.MoveToFirst())
					{
						return cursor.GetString(nameIndex);
					}
				}
			}
			finally
			{
				cursor?.Close();
			}

			return string.Empty;
		}

		/// <summary>
		/// For content URIs, the "_data" column (a file path) is preferred, then "_display_name". A
		/// found value replaces the URI, and the text after the last '/' is returned; for example,
		/// "/storage/emulated/0/Download/report.pdf" gives "report.pdf".
		/// </summary>
		private static string FileNameFromUriNewerWay(ContentResolver resolver, global::Android.Net.Uri uri)
		{
			string result;
			if (uri.Scheme != null && uri.Scheme.Equals(ImportExternalFileIntentScheme))
			{
				global::Android.Database.ICursor cursor = resolver.Query(uri, null, null, null, null);
				try
				{
					if (cursor != null && cursor.MoveToFirst())
					{
						int index = cursor.GetColumnIndex("_data");
						// GetColumnIndex returns -1 for a missing column; with neither column
						// present the method returns null so the caller falls back.
						if (index == -1)
						{
							index = cursor.GetColumnIndex("_display_name");
						}
						result = index >= 0 ? cursor.GetString(index) : null;
						if (result != null)
						{
							uri = global::Android.Net.Uri.Parse(result);
						}
						else
						{
							return null;
						}
					}
				}
				finally
				{
					cursor?.Close();
				}
			}

			// Reached with the original URI when the scheme is not content or the cursor is null
			// or empty, so the name comes from the URI path; a null path returns null.
			result = uri?.Path;

			int? cut = result?.LastIndexOf('/');
			if (cut != null)
			{
				if (cut != -1)
				{
					result = result.Substring(cut.Value + 1);
				}
			}

			return result;
		}

		/// <summary>
		/// Forwards the result to each permission handler in turn; the ZXing handler is called only
		/// while the scanner view is current.
		/// </summary>
		public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			if (Resolver.Resolve<INavigator>().CurrentView == NavigationTypeKey.Scanner)
			{
				ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			}
			global::Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			// The pending import runs only when every entry in grantResults is Granted.
			if (requestCode == StoragePermissionsRequestId)
			{
				bool apply = true;
				foreach (Permission permission in grantResults)
				{
					if (permission != Permission.Granted)
					{
						apply = false;
					}
				}

				// The kept intent is imported once the storage permissions are granted
				if (apply)
				{
					await HandleImportedFile(_importedFilesIntent);
				}
			}
		}

		protected override void OnStart()
		{
			base.OnStart();
			// Called before the IsAppSet check, so it runs on every start; the periodic senders
			// start only once the app is set.
			SysNavgationManager.NotifyAppResumed();

			if (!App.IsAppSet)
			{
				return;
			}

			StartPeriodicSenders();
		}

		protected override void OnStop()
		{
			base.OnStop();

			// Stops the workers on every stop, whether or not they were started.
			StopPeriodicSenders();
		}
		#endregion

		/// <summary>
		/// Reads tmp/UnhandledException.json under the personal folder, deletes it, and returns its
		/// text, or an empty string when no crash was recorded. CreateDirectory does nothing if the
		/// folder already exists.
		/// </summary>
		private static string GetExceptionText()
		{
			string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string tmpPath = Path.Combine(documentsPath, "tmp");
			Directory.CreateDirectory(tmpPath);
			string jsonFilePath = Path.Combine(tmpPath, "UnhandledException.json");
			if (File.Exists(jsonFilePath))
			{
				string jsonString = File.ReadAllText(jsonFilePath);
				File.Delete(jsonFilePath);
				return jsonString;
			}

			return string.Empty;
		}

		#region Help methods

		/// <summary>
		/// Registers the Android implementations in the builder that App receives. SingleInstance
		/// registrations share one object across resolves, while plain RegisterType entries create
		/// a new object on each resolve. The FileSystem and download manager instances hold this
		/// activity.
		/// </summary>
		private void SetIoc(ContainerBuilder builder)
		{
			// Android only repositories
			builder.RegisterType<NetworkManager>().As<INetworkManager>().SingleInstance();
			builder.RegisterType<MailManager>().As<IMailManager>();
			GraphicsHelper graphicsHelper = new GraphicsHelper();
			// The factory and the container share the same GraphicsHelper instance.
			DrawableItemFactory.Init(graphicsHelper);
			builder.RegisterInstance(graphicsHelper).As<IGraphicsHelper>().SingleInstance();
			builder.RegisterInstance(new ExternalAppOpener()).As<IExternalAppOpener>().SingleInstance();
			builder.RegisterType<CalendarManager>().As<ICalendarManager>();
			builder.RegisterInstance(new PhoneService()).As<IPhoneService>().SingleInstance();
			builder.RegisterType<SQLiteConnectionProvider>().As<ISQLiteConnectionProvider>();
			builder.RegisterInstance(new PathManager()).As<IPathManager>().SingleInstance();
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
			builder.RegisterType<ScreenShotService>().As<IScreenShotService>();
			builder.RegisterInstance(new DownloadManagerImplementation(this)).As<IDownloadManager>();
			builder.RegisterType<ToastService>().As<IToastService>();
			builder.RegisterType<SystemManager>().As<ISystemManager>();
			builder.RegisterType<AppsFlyerService>().As<IAppsFlyerService>();
			builder.RegisterType<PushManager>().As<IPushManager>().SingleInstance();
		}

		private void SubscribeOnNavigationChanged()
		{
			// Hides the soft keyboard on each navigation change when a view holds focus.
			MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.NavigationChanged.ToString(), sender =>
			{
				InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
				if (inputMethodManager != null && CurrentFocus != null)
				{
					inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
				}
			});
		}

		/// <summary>
		/// The action sheet offers cancel, a dismiss button with no action, and a button that mails
		/// the exception details. It is posted to the main thread because the exception events that
		/// call this can arrive on other threads.
		/// </summary>
		private static void ShowExceptionPopup(string body, string buttonText, string exceptionInfo)
		{
			IPopupManager popupManager = Resolver.Resolve<IPopupManager>();
			PopupButton dismissButton = new PopupButton(buttonText, null);
			PopupButton sendErrorDetailsButton = new PopupButton("ErrorPage_SendDetails".Localize(), async () => await SendExceptionDetails(exceptionInfo));
			PopupButton cancelButton = new PopupButton("MessageBox_Cancel_Button".Localize(), null);
			Device.BeginInvokeOnMainThread(async () =>
				await popupManager.DisplayActionSheet(body, cancelButton, null, dismissButton, sendErrorDetailsButton)
			);
		}

		private static async Task SendExceptionDetails(string exceptionInfo)
		{
			string contact = "Share_Debug_Log_Contact".Localize();
			string subject = "Share_Debug_Log_Subject".Localize();
			string body = "Share_Debug_Log_Body".Localize() + "\n\n" + exceptionInfo;
			// The mail is addressed to the localized contact string, with the exception text
			// appended to the localized body.
			await Resolver.Resolve<IMailManager>().ComposeMail(new[] { contact }, null, subject, body, null);
		}
		/// <summary>
		/// Sends the crash to the error gateway, then overwrites the crash file that
		/// GetExceptionText reads on the next launch. The file holds the app version line followed
		/// by the exception text.
		/// </summary>
		private static void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
		{
			ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), e.Exception.ToString(), NetworkManagerGateway.GetCountryCode(), NetworkManagerGateway.GetLanguageCode(), NetworkManagerGateway.GetOsVersion(), NetworkManagerGateway.GetDeviceModel(), NetworkManagerGateway.GetDeviceManufacturer()));

			string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string tmpPath = Path.Combine(documentsPath, "tmp");
			Directory.CreateDirectory(tmpPath);
			using (StreamWriter sw = new StreamWriter(Path.Combine(tmpPath, "UnhandledException.json"), false))
			{
				sw.WriteLine("Android, Application version " + NetworkManager.GetVersionS());
				sw.Write(e.Exception.ToString());
			}

			// Leaves the exception unhandled, so the runtime's default crash handling continues
			// after the report is saved.
			e.Handled = false;

			Resolver.Resolve<IRateRequestService>().SaveAppCrashedInfo();
		}

		/// <summary>
		/// Reports the unobserved task exception with a prefix, then shows a popup; the process
		/// keeps running.
		/// </summary>
		private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), "UNOBSERVED EXCEPTION" + e.Exception?.ToString(), NetworkManagerGateway.GetCountryCode(), NetworkManagerGateway.GetLanguageCode(), NetworkManagerGateway.GetOsVersion(), NetworkManagerGateway.GetDeviceModel(), NetworkManagerGateway.GetDeviceManufacturer()));

			string body = "Exception_Unhandled_Message".Localize();
			string okButton = "Error_Ok".Localize();

			ShowExceptionPopup(body, okButton, e.Exception.ToString());
		}

		/// <summary>
		/// Three gateway workers are started together here and stopped together in
		/// StopPeriodicSenders.
		/// </summary>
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
		#endregion
	}
}
