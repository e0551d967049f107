// Stand-in for Android.App of Mono.Android: Activity and its lifecycle, Application, Service, AlertDialog,
// notifications and pending intents, the manifest attributes; only the members that 004 and the Xamarin.Forms platform
// stand-in call. The lifecycle methods run when AndroidSystem starts, brings back or finishes an activity (see
// AndroidSystem.cs). A dialog that is shown waits for the one who plays the user: AndroidSystem.Dialogs lists it, and
// AlertDialog.Answer taps one of its buttons.
using System;
using System.Collections.Generic;
using System.Linq;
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

		/// <summary>The system takes the activity out of its task once the running callback returns (see AndroidSystem).</summary>
		public void Finish()
		{
			if (!IsFinishing)
			{
				IsFinishing = true;
				AndroidSystem.Finished(this);
			}
		}

		/// <summary>Finishes this activity and those below it in the task.</summary>
		public void FinishAffinity() => AndroidSystem.FinishAffinity(this);

		/// <summary>Between OnStart and OnStop.</summary>
		internal bool IsStarted { get; private set; }

		/// <summary>Between OnResume and the start of another activity over it (Android pauses it then) or OnStop.</summary>
		internal bool IsResumed { get; set; }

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

		protected virtual void OnDestroy()
		{
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}

		public virtual void OnBackPressed() => Finish();

		internal void PerformCreate(Bundle bundle) => OnCreate(bundle);

		internal void PerformStart()
		{
			IsStarted = true;
			OnStart();
		}

		internal void PerformResume()
		{
			IsResumed = true;
			OnResume();
		}

		internal void PerformStop()
		{
			IsStarted = false;
			IsResumed = false;
			OnStop();
		}

		internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

		internal void PerformDestroy() => OnDestroy();

		private sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
		{
			public Display DefaultDisplay { get; } = new Display();
		}
	}

	/// <summary>
	/// A dialog with a title, a message or a list of items, and up to two buttons. Show puts it on the screen
	/// (AndroidSystem.Dialogs, AndroidSystem.DialogShown); the one who plays the user reads Title, Message and Buttons
	/// and taps one with Answer, which runs its click handler on the main thread and dismisses the dialog.
	/// </summary>
	public class AlertDialog : Java.Lang.Object
	{
		/// <summary>DialogInterface.BUTTON_POSITIVE and BUTTON_NEGATIVE: the Which of a button's click.</summary>
		private const int ButtonPositive = -1;
		private const int ButtonNegative = -2;

		private readonly string[] _items;
		private readonly EventHandler<DialogClickEventArgs> _itemClick;
		private readonly SortedDictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> _buttons =
			new SortedDictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

		private AlertDialog(Builder builder)
		{
			Title = builder.Title;
			Message = builder.Message;
			_items = builder.Items ?? new string[0];
			_itemClick = builder.ItemClick;
			if (builder.Positive.Key != null)
			{
				_buttons[ButtonPositive] = builder.Positive;
			}
			if (builder.Negative.Key != null)
			{
				_buttons[ButtonNegative] = builder.Negative;
			}
		}

		public string Title { get; }

		public string Message { get; }

		public bool IsShowing { get; private set; }

		/// <summary>What the user can tap, as the screen shows it: the list items, then the buttons (negative, positive); a button without text is not shown.</summary>
		public IReadOnlyList<string> Buttons => _items.Concat(_buttons.Values.Select(b => b.Key).Where(text => text.Length > 0)).ToList();

		public event EventHandler DismissEvent;

		public void Show()
		{
			if (!IsShowing)
			{
				IsShowing = true;
				AndroidSystem.ShowDialog(this);
			}
		}

		public void Dismiss()
		{
			if (IsShowing)
			{
				IsShowing = false;
				AndroidSystem.DismissDialog(this);
				DismissEvent?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The user taps the list item or button with this text: its click handler runs on the main thread (now, when
		/// called there, else as the loop's next message), then the dialog is dismissed.
		/// </summary>
		public void Answer(string button)
		{
			if (!IsShowing)
			{
				throw new InvalidOperationException("The dialog is not showing: " + this);
			}
			int which = Array.IndexOf(_items, button);
			EventHandler<DialogClickEventArgs> click = _itemClick;
			if (which < 0)
			{
				KeyValuePair<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> tapped = _buttons.FirstOrDefault(b => b.Value.Key.Length > 0 && b.Value.Key == button);
				if (tapped.Value.Key == null)
				{
					throw new ArgumentException("No button \"" + button + "\" in the dialog " + this, nameof(button));
				}
				which = tapped.Key;
				click = tapped.Value.Value;
			}

			void Tap()
			{
				if (IsShowing)
				{
					click?.Invoke(this, new DialogClickEventArgs { Which = which });
					Dismiss();
				}
			}
			if (Looper.MainLooper.IsCurrentThread)
			{
				Tap();
			}
			else
			{
				Looper.MainLooper.Post(Tap);
			}
		}

		/// <summary>"title | message | [button] [button]".</summary>
		public override string ToString() => Title + " | " + Message + " |" + string.Concat(Buttons.Select(b => " [" + b + "]"));

		public class Builder : Java.Lang.Object
		{
			internal KeyValuePair<string, EventHandler<DialogClickEventArgs>> Positive;
			internal KeyValuePair<string, EventHandler<DialogClickEventArgs>> Negative;
			internal string[] Items;
			internal EventHandler<DialogClickEventArgs> ItemClick;

			public Builder(Context context)
			{
			}

			public string Title { get; private set; }

			internal string Message { get; private set; }

			public View View { get; private set; }

			public Builder SetView(View view) { View = view; return this; }

			public Builder SetTitle(string title) { Title = title; return this; }

			public Builder SetTitle(Java.Lang.ICharSequence title) { Title = title?.ToString(); return this; }

			public Builder SetMessage(string message) { Message = message; return this; }

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { Items = items; ItemClick = handler; return this; }

			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Text(textId), handler);

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { Negative = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text ?? "", handler); return this; }

			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Text(textId), handler);

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { Positive = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text ?? "", handler); return this; }

			public AlertDialog Create() => new AlertDialog(this);

			/// <summary>The system strings that 004's dialogs name.</summary>
			private static string Text(int textId) => textId == global::Android.Resource.String.Ok ? "OK" : textId == global::Android.Resource.String.Cancel ? "Cancel" : textId.ToString();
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
