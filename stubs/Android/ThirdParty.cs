// Stand-ins for the outside Android SDKs that 004 calls: Firebase Messaging, Pushy (ME.Pushy.Sdk), AppsFlyer
// (Com.Appsflyer), Plugin.CurrentActivity, Plugin.Permissions and ZXing.Net.Mobile's Android init; only the members
// that 004 calls. No push or tracking service is reached: Pushy registers this install under a token kept in the app's
// data folder, AppsFlyer records that tracking started, the plugins answer from the stand-in system.
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Stubs.Android;

namespace Firebase.Messaging
{
	public class RemoteMessage : Java.Lang.Object
	{
		private readonly Notification _notification;

		public RemoteMessage(System.Collections.Generic.IDictionary<string, string> data, string body = null)
		{
			Data = data;
			_notification = new Notification { Body = body };
		}

		public System.Collections.Generic.IDictionary<string, string> Data { get; }

		public Notification GetNotification() => _notification;

		public class Notification : Java.Lang.Object
		{
			public string Body { get; set; }
		}
	}

	public class FirebaseMessagingService : Service
	{
		public virtual void OnMessageReceived(RemoteMessage message)
		{
		}

		public virtual void OnNewToken(string token)
		{
		}
	}
}

namespace ME.Pushy.Sdk
{
	public static class Pushy
	{
		/// <summary>Whether Listen was called.</summary>
		public static bool IsListening { get; private set; }

		public static void Listen(Context context) => IsListening = true;

		/// <summary>The device token of this install: made once and kept in the app's data folder.</summary>
		public static string Register(Context context)
		{
			string file = Path.Combine(AndroidSystem.DataDir, "pushy.token");
			if (!File.Exists(file))
			{
				Directory.CreateDirectory(AndroidSystem.DataDir);
				File.WriteAllText(file, Guid.NewGuid().ToString("N"));
			}
			return File.ReadAllText(file);
		}

		public static void SetNotificationChannel(AndroidX.Core.App.NotificationCompat.Builder builder, Context context)
		{
			builder.SetChannelId("pushy");
		}
	}
}

namespace Com.Appsflyer
{
	public class AppsFlyerLib : Java.Lang.Object
	{
		public static AppsFlyerLib Instance { get; } = new AppsFlyerLib();

		/// <summary>The dev key that tracking started with, or null.</summary>
		public string StartedWithKey { get; private set; }

		public void StartTracking(Application application, string devKey) => StartedWithKey = devKey;
	}
}

namespace Plugin.CurrentActivity
{
	public class CrossCurrentActivity
	{
		public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

		public Activity Activity => AndroidSystem.CurrentActivity;

		public Context AppContext => Application.Context;

		public void Init(Activity activity, Bundle bundle)
		{
		}
	}
}

namespace Plugin.Permissions
{
	public class PermissionsImplementation
	{
		public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}
	}
}

namespace ZXing.Net.Mobile.Forms.Android
{
	public static class Platform
	{
		public static void Init()
		{
		}
	}
}

namespace ZXing.Net.Mobile.Android
{
	public static class PermissionsHandler
	{
		public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}
	}
}

namespace Xamarin.Essentials
{
	/// <summary>Stand-in for the Android-only Xamarin.Essentials.Platform (absent from the package's net10.0 assembly).</summary>
	public static class Platform
	{
		public static Context AppContext => Application.Context;

		public static Activity CurrentActivity => AndroidSystem.CurrentActivity;

		public static void Init(Activity activity, Bundle bundle)
		{
		}

		public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}
	}
}
