// Stand-in for the Android system itself (activity manager, app directories, display, installed apps, the window manager
// that shows dialogs): the part that a host program plays. A host prepares the main looper, starts an activity with an
// intent, and runs the loop:
//   Looper.PrepareMainLooper();
//   AndroidSystem.StartActivity(new Intent(Application.Context, typeof(MainActivity)));  // OnCreate, OnStart, OnResume
//   Looper.MainLooper.RunFor(TimeSpan.FromSeconds(5));   // or RunUntil(() => done, timeout) / Loop() until Quit()
//   AndroidSystem.StartActivity(intentWithDataOrExtras); // a running single-top activity on top gets OnNewIntent
//   AndroidSystem.Dialogs.Last().Answer("OK");           // the user taps a button of the dialog on the screen
// Intents that name no activity class of the program (browser, mail, dial, share) are handed to ExternalIntent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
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

		/// <summary>The activity on top of the app's task (the one the user sees).</summary>
		public static Activity CurrentActivity { get; internal set; }

		/// <summary>Raised for an intent that no activity of the program handles (browser, mail, dialer, chooser).</summary>
		public static event Action<Intent> ExternalIntent;

		/// <summary>Raised when a toast is shown.</summary>
		public static event Action<string> ToastShown;

		/// <summary>Raised when a notification is posted (id, notification).</summary>
		public static event Action<int, Notification> NotificationPosted;

		/// <summary>Raised when a dialog comes on the screen.</summary>
		public static event Action<AlertDialog> DialogShown;

		/// <summary>The dialogs on the screen, the oldest first (the last one is on top); each waits for AlertDialog.Answer.</summary>
		public static IReadOnlyList<AlertDialog> Dialogs
		{
			get
			{
				lock (ShownDialogs)
				{
					return ShownDialogs.ToList();
				}
			}
		}

		/// <summary>The app's task, its bottom first.</summary>
		private static readonly List<Activity> Activities = new List<Activity>();

		private static readonly List<AlertDialog> ShownDialogs = new List<AlertDialog>();

		/// <summary>
		/// Starts the activity that the intent names, as the activity manager does for the launch mode that the activity
		/// declares and the intent's flags. The start is resolved on the main looper once the running callback has
		/// returned, so an activity that finishes itself in OnCreate (the splash screen) is no longer the top one:
		/// a single-task activity in the task, an activity reordered to the front (ReorderToFront), or a single-top
		/// activity (launch mode or SingleTop flag) that is on top gets OnNewIntent, then OnStart if it was stopped, and
		/// OnResume; otherwise a new activity runs OnCreate, OnStart and OnResume, and the one below it stops.
		/// </summary>
		public static void StartActivity(Intent intent)
		{
			if (intent.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
			{
				ExternalIntent?.Invoke(intent);
				return;
			}
			RunOnMainThread(() => Deliver(intent));
		}

		/// <summary>Brings the program back from the background: OnStart and OnResume of the current activity.</summary>
		public static void Resume() => RunOnMainThread(() => Bring(CurrentActivity));

		/// <summary>Sends the program to the background: OnStop of the current activity.</summary>
		public static void Stop() => RunOnMainThread(() =>
		{
			if (CurrentActivity != null && CurrentActivity.IsStarted)
			{
				CurrentActivity.PerformStop();
			}
		});

		/// <summary>
		/// The app's process ends: its activities (destroyed) and their dialogs are gone, and the next start creates them
		/// anew. The host calls it when it is done with the app.
		/// </summary>
		public static void EndProcess()
		{
			foreach (Activity activity in Activities.ToList())
			{
				activity.PerformDestroy();
			}
			Activities.Clear();
			CurrentActivity = null;
			lock (ShownDialogs)
			{
				ShownDialogs.Clear();
			}
		}

		private static void Deliver(Intent intent)
		{
			Type type = intent.ComponentType;
			Activity top = Activities.LastOrDefault(a => !a.IsFinishing);
			LaunchMode mode = LaunchModeOf(type);
			Activity running = null;
			if (mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance)
			{
				running = Activities.LastOrDefault(a => !a.IsFinishing && a.GetType() == type);
				foreach (Activity above in running == null ? new List<Activity>() : Activities.Skip(Activities.IndexOf(running) + 1).ToList())
				{
					above.Finish();
				}
			}
			else if ((intent.Flags & ActivityFlags.ReorderToFront) != 0)
			{
				running = Activities.LastOrDefault(a => !a.IsFinishing && a.GetType() == type);
				if (running != null)
				{
					Activities.Remove(running);
					Activities.Add(running);
				}
			}
			else if (top != null && top.GetType() == type && (mode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0))
			{
				running = top;
			}

			if (running != null)
			{
				if (top != running && top.IsStarted)
				{
					top.PerformStop();
				}
				CurrentActivity = running;
				// Android pauses the activity, hands it the intent, and resumes it.
				running.IsResumed = false;
				running.PerformNewIntent(intent);
				Bring(running);
				return;
			}

			Activity activity = (Activity)System.Activator.CreateInstance(type);
			activity.Intent = intent;
			if (top != null)
			{
				top.IsResumed = false;
			}
			Activities.Add(activity);
			CurrentActivity = activity;
			activity.PerformCreate(null);
			if (activity.IsFinishing)
			{
				// Finished in OnCreate: Android goes straight to its destruction.
				return;
			}
			activity.PerformStart();
			activity.PerformResume();
			if (top != null && top.IsStarted)
			{
				top.PerformStop();
			}
		}

		/// <summary>The activity leaves the task after the running callback; the one below comes back if it was on top.</summary>
		internal static void Finished(Activity activity) => RunOnMainThread(() =>
		{
			int index = Activities.IndexOf(activity);
			if (index < 0)
			{
				return;
			}
			Activities.RemoveAt(index);
			if (activity.IsStarted)
			{
				activity.PerformStop();
			}
			activity.PerformDestroy();
			Activity below = Activities.LastOrDefault(a => !a.IsFinishing);
			if (CurrentActivity == activity && below != null)
			{
				CurrentActivity = below;
				Bring(below);
			}
		});

		internal static void FinishAffinity(Activity activity)
		{
			foreach (Activity below in Activities.Take(Activities.IndexOf(activity) + 1).Reverse().ToList())
			{
				below.Finish();
			}
			activity.Finish();
		}

		/// <summary>OnStart if the activity was stopped, then OnResume if it is not resumed.</summary>
		private static void Bring(Activity activity)
		{
			if (activity == null)
			{
				return;
			}
			if (!activity.IsStarted)
			{
				activity.PerformStart();
			}
			if (!activity.IsResumed)
			{
				activity.PerformResume();
			}
		}

		private static LaunchMode LaunchModeOf(Type type)
		{
			foreach (ActivityAttribute attribute in type.GetCustomAttributes(typeof(ActivityAttribute), true))
			{
				return attribute.LaunchMode;
			}
			return LaunchMode.Multiple;
		}

		internal static void ShowDialog(AlertDialog dialog)
		{
			lock (ShownDialogs)
			{
				ShownDialogs.Add(dialog);
			}
			DialogShown?.Invoke(dialog);
		}

		internal static void DismissDialog(AlertDialog dialog)
		{
			lock (ShownDialogs)
			{
				ShownDialogs.Remove(dialog);
			}
		}

		private static void RunOnMainThread(Action action)
		{
			Looper.MainLooper.Post(action);
		}

		internal static void RaiseToast(string text) => ToastShown?.Invoke(text);

		internal static void RaiseNotification(int id, Notification notification) => NotificationPosted?.Invoke(id, notification);
	}
}
