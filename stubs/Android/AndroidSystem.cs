// Stand-in for the Android system itself (activity manager, app directories, display, installed apps): the part that a
// host program plays. A host prepares the main looper, starts an activity with an intent, and runs the loop:
//   Looper.PrepareMainLooper();
//   var activity = AndroidSystem.StartActivity(new Intent(Application.Context, typeof(MainActivity)));  // OnCreate, OnStart, OnResume
//   Looper.MainLooper.RunFor(TimeSpan.FromSeconds(5));   // or RunUntil(() => done, timeout) / Loop() until Quit()
//   AndroidSystem.StartActivity(intentWithDataOrExtras); // a single-top activity already on top gets OnNewIntent
// Intents that name no activity class of the program (browser, mail, dial, share) are handed to ExternalIntent.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;

namespace Stubs.Android
{
	public static class AndroidSystem
	{
		public static string PackageName { get; set; } = "com.dravevio.connect";

		public static string VersionName { get; set; } = "1.0";

		/// <summary>The app's data folder (ApplicationInfo.DataDir); CacheDir is its "cache" subfolder.</summary>
		public static string DataDir { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "com.dravevio.connect");

		/// <summary>The folder that Activity.Assets reads.</summary>
		public static string AssetsDir { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

		/// <summary>Application meta-data of the manifest (PackageManager.GetApplicationInfo(..).MetaData).</summary>
		public static Dictionary<string, string> MetaData { get; } = new Dictionary<string, string>();

		public static float Density { get; set; } = 2f;

		public static int WidthPixels { get; set; } = 1080;

		public static int HeightPixels { get; set; } = 1920;

		public static Activity CurrentActivity { get; internal set; }

		/// <summary>Raised for an intent that no activity of the program handles (browser, mail, dialer, chooser).</summary>
		public static event Action<Intent> ExternalIntent;

		/// <summary>Raised when a toast is shown.</summary>
		public static event Action<string> ToastShown;

		/// <summary>Raised when a notification is posted (id, notification).</summary>
		public static event Action<int, Notification> NotificationPosted;

		/// <summary>
		/// Starts the activity that the intent names, on the main looper: a single-top activity of that class that is
		/// already current gets OnNewIntent, otherwise a new one runs OnCreate, OnStart and OnResume after the current one
		/// stops. Returns the activity (null for an intent that goes to another app).
		/// </summary>
		public static Activity StartActivity(Intent intent)
		{
			if (intent.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
			{
				ExternalIntent?.Invoke(intent);
				return null;
			}

			Activity current = CurrentActivity;
			if (current != null && !current.IsFinishing && current.GetType() == intent.ComponentType && IsSingleTop(intent.ComponentType))
			{
				RunOnMainThread(() => current.PerformNewIntent(intent));
				return current;
			}

			Activity activity = (Activity)System.Activator.CreateInstance(intent.ComponentType);
			activity.Intent = intent;
			RunOnMainThread(() =>
			{
				if (current != null && current != activity && !current.IsFinishing)
				{
					current.PerformStop();
				}
				CurrentActivity = activity;
				activity.PerformCreate(null);
				activity.PerformStart();
				activity.PerformResume();
			});
			return activity;
		}

		/// <summary>Brings the program back from the background: OnStart and OnResume of the current activity.</summary>
		public static void Resume() => RunOnMainThread(() => { CurrentActivity?.PerformStart(); CurrentActivity?.PerformResume(); });

		/// <summary>Sends the program to the background: OnStop of the current activity.</summary>
		public static void Stop() => RunOnMainThread(() => CurrentActivity?.PerformStop());

		private static bool IsSingleTop(Type type)
		{
			foreach (ActivityAttribute attribute in type.GetCustomAttributes(typeof(ActivityAttribute), true))
			{
				return attribute.LaunchMode == global::Android.Content.PM.LaunchMode.SingleTop;
			}
			return false;
		}

		private static void RunOnMainThread(Action action)
		{
			Looper.MainLooper.Post(action);
		}

		internal static void RaiseToast(string text) => ToastShown?.Invoke(text);

		internal static void RaiseNotification(int id, Notification notification) => NotificationPosted?.Invoke(id, notification);
	}
}
