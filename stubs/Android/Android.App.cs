// Stand-in for Android.App of Mono.Android: Activity and its lifecycle, Application, Service, AlertDialog,
// notifications and pending intents, the manifest attributes; only the members that 004 calls. The lifecycle
// methods run when AndroidSystem starts an activity (see AndroidSystem.cs).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Stubs.Android;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Name { get; set; }
		public string Label { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public bool Exported { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public bool Exported { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string DataMimeType { get; set; }
		public string DataScheme { get; set; }
		public string DataHost { get; set; }
		public string DataPathPrefix { get; set; }
	}

	public class Application : ContextWrapper
	{
		private static readonly Application Instance = new Application();

		public static Context Context => Instance;

		internal static Application Current => Instance;
	}

	public class Service : ContextWrapper
	{
	}

	public class ContextThemeWrapper : ContextWrapper
	{
	}

	public class Activity : ContextThemeWrapper
	{
		public Intent Intent { get; set; }

		public bool IsFinishing { get; private set; }

		public Application Application => Application.Current;

		public IWindowManager WindowManager { get; } = new WindowManagerImpl();

		public Window Window { get; } = new Window();

		public View CurrentFocus => null;

		/// <summary>The view given to SetContentView.</summary>
		public View ContentView { get; private set; }

		public void SetContentView(View view) => ContentView = view;

		public void Finish() => IsFinishing = true;

		/// <summary>Finishes this activity and those below it in the task: the stand-in keeps one activity at a time.</summary>
		public void FinishAffinity() => Finish();

		public ActionMode StartActionMode(ActionMode.ICallback callback)
		{
			var mode = new ActionMode(callback);
			callback.OnCreateActionMode(mode, mode.Menu);
			return mode;
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			AndroidSystem.CurrentActivity = this;
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}

		public virtual void OnBackPressed() => Finish();

		internal void PerformCreate(Bundle bundle) => OnCreate(bundle);

		internal void PerformStart() => OnStart();

		internal void PerformResume() => OnResume();

		internal void PerformStop() => OnStop();

		internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

		private sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
		{
			public Display DefaultDisplay { get; } = new Display();
		}
	}

	public class AlertDialog : Java.Lang.Object
	{
		private readonly Builder _builder;

		private AlertDialog(Builder builder)
		{
			_builder = builder;
		}

		public bool IsShowing { get; private set; }

		public event EventHandler DismissEvent;

		public void Show() => IsShowing = true;

		public void Dismiss()
		{
			if (IsShowing)
			{
				IsShowing = false;
				DismissEvent?.Invoke(this, EventArgs.Empty);
			}
		}

		public class Builder : Java.Lang.Object
		{
			internal EventHandler<DialogClickEventArgs> Positive;
			internal EventHandler<DialogClickEventArgs> Negative;

			public Builder(Context context)
			{
			}

			public string Title { get; private set; }

			public View View { get; private set; }

			public Builder SetView(View view) { View = view; return this; }

			public Builder SetTitle(string title) { Title = title; return this; }

			public Builder SetTitle(Java.Lang.ICharSequence title) { Title = title?.ToString(); return this; }

			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { Negative = handler; return this; }

			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { Positive = handler; return this; }

			public AlertDialog Create() => new AlertDialog(this);
		}
	}

	public enum NotificationImportance
	{
		Default = 3
	}

	[Flags]
	public enum NotificationDefaults
	{
		Sound = 1,
		Vibrate = 2
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 134217728,
		CancelCurrent = 268435456
	}

	public class Notification : Java.Lang.Object
	{
		public string ChannelId { get; internal set; }
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public int Progress { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
		public IList<string> Actions { get; internal set; }

		public override string ToString() => $"{Title}: {Text}";
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance)
		{
			Id = id;
			Name = name;
		}

		public string Id { get; }
		public string Name { get; }

		public void SetShowBadge(bool show)
		{
		}

		public void EnableLights(bool lights)
		{
		}

		public void EnableVibration(bool vibration)
		{
		}

		public void SetSound(Android.Net.Uri sound, Java.Lang.Object audioAttributes)
		{
		}
	}

	/// <summary>Posted notifications go to AndroidSystem.NotificationPosted.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

		public Dictionary<int, Notification> Active { get; } = new Dictionary<int, Notification>();

		public void CreateNotificationChannel(NotificationChannel channel) => _channels[channel.Id] = channel;

		public void Notify(int id, Notification notification)
		{
			Active[id] = notification;
			AndroidSystem.RaiseNotification(id, notification);
		}

		public void Cancel(int id) => Active.Remove(id);
	}

	public class PendingIntent : Java.Lang.Object
	{
		private PendingIntent(Intent intent)
		{
			Intent = intent;
		}

		public Intent Intent { get; }

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);

		/// <summary>Sends the intent, as a tap on the notification does.</summary>
		public void Send() => AndroidSystem.StartActivity(Intent);
	}
}
