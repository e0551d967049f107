// Stand-in for AndroidX.Core (NotificationCompat, ActivityCompat, ContextCompat), Android.Support.V4.Content.FileProvider
// and Android.Support.CustomTabs: only the members that 004 calls. The stand-in device grants every permission, and
// launching a custom tab hands a VIEW intent for the URL to AndroidSystem.ExternalIntent.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;

namespace AndroidX.Core.App
{
	public static class NotificationCompat
	{
		public class Builder : Java.Lang.Object
		{
			private readonly Notification _notification = new Notification();

			public Builder(Context context, string channelId)
			{
				_notification.ChannelId = channelId;
			}

			/// <summary>The action buttons, by title.</summary>
			public IList<string> MActions { get; } = new List<string>();

			public Builder SetContentTitle(string title) { _notification.Title = title; return this; }

			public Builder SetContentText(string text) { _notification.Text = text; return this; }

			public Builder SetSmallIcon(int icon) => this;

			public Builder SetAutoCancel(bool autoCancel) => this;

			public Builder SetOngoing(bool ongoing) => this;

			public Builder SetDefaults(int defaults) => this;

			public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }

			public Builder SetChannelId(string channelId) { _notification.ChannelId = channelId; return this; }

			public Builder SetProgress(int max, int progress, bool indeterminate) { _notification.Progress = progress; return this; }

			public Builder AddAction(int icon, string title, PendingIntent intent) { MActions.Add(title); return this; }

			public Notification Build() => new Notification
			{
				ChannelId = _notification.ChannelId,
				Title = _notification.Title,
				Text = _notification.Text,
				Progress = _notification.Progress,
				ContentIntent = _notification.ContentIntent,
				Actions = new List<string>(MActions)
			};
		}
	}

	public static class ActivityCompat
	{
		/// <summary>The stand-in device grants what is asked: the result comes back to the activity on the main looper.</summary>
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
		{
			var results = new Permission[permissions.Length];
			Android.OS.Looper.MainLooper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
		}
	}
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
	}
}

namespace Android.Support.V4.Content
{
	public static class FileProvider
	{
		/// <summary>A content URI for the file, served back by ContentResolver.</summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			string uri = "content://" + authority + "/files/" + System.Uri.EscapeDataString(file.Name);
			ContentResolver.ContentFiles[uri] = file.AbsolutePath;
			return Android.Net.Uri.Parse(uri);
		}
	}
}

namespace Android.Support.CustomTabs
{
	public class CustomTabsIntent : Java.Lang.Object
	{
		private CustomTabsIntent()
		{
		}

		public Intent Intent { get; } = new Intent(Intent.ActionView);

		public void LaunchUrl(Context context, Android.Net.Uri url)
		{
			Intent.SetData(url);
			context.StartActivity(Intent);
		}

		public class Builder : Java.Lang.Object
		{
			public Builder SetStartAnimations(Context context, int enterResId, int exitResId) => this;

			public Builder SetExitAnimations(Context context, int enterResId, int exitResId) => this;

			public Builder SetCloseButtonIcon(Bitmap icon) => this;

			public Builder SetToolbarColor(int color) => this;

			public CustomTabsIntent Build() => new CustomTabsIntent();
		}
	}

	public static class CustomTabsHelper
	{
		/// <summary>The stand-in device's browser, which supports custom tabs.</summary>
		public static string GetPackageNameToUse(Context context) => "com.android.chrome";
	}
}
