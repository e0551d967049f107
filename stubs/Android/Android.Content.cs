// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res of Mono.Android: Context, Intent,
// ContentResolver, PackageManager, AssetManager and the like, only the members that 004 calls. Every context of the
// stand-in is the one installed app whose folders, package name and meta-data AndroidSystem holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Stubs.Android;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string NotificationService = "notification";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";

		private static readonly Dictionary<string, Java.Lang.Object> Services = new Dictionary<string, Java.Lang.Object>
		{
			{ NotificationService, new NotificationManager() },
			{ ConnectivityService, new Android.Net.ConnectivityManager() },
			{ InputMethodService, new Android.Views.InputMethods.InputMethodManager() }
		};

		public Java.Lang.Object GetSystemService(string name) => Services.TryGetValue(name, out Java.Lang.Object service) ? service : null;

		public Java.IO.File CacheDir
		{
			get
			{
				string cache = Path.Combine(AndroidSystem.DataDir, "cache");
				Directory.CreateDirectory(cache);
				return new Java.IO.File(cache);
			}
		}

		public PackageManager PackageManager { get; } = new PackageManager();

		public string PackageName => AndroidSystem.PackageName;

		public AssetManager Assets => new AssetManager(AndroidSystem.AssetsDir);

		/// <summary>
		/// Every context gets the system resources here; on Android a context's Resources also hold
		/// the app's own, which Resources.System lacks.
		/// </summary>
		public Resources Resources => Resources.System;

		public ContentResolver ContentResolver { get; } = new ContentResolver();

		public ApplicationInfo ApplicationInfo => PackageManager.GetApplicationInfo(PackageName, PackageInfoFlags.MetaData);

		public Context ApplicationContext => Application.Context;

		public virtual void StartActivity(Intent intent) => AndroidSystem.StartActivity(intent);
	}

	public class ContextWrapper : Context
	{
	}

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 1,
		ClearWhenTaskReset = 524288,
		BroughtToFront = 4194304,
		ReorderToFront = 131072,
		SingleTop = 536870912,
		NewTask = 268435456
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionInsert = "android.intent.action.INSERT";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraCc = "android.intent.extra.CC";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		private readonly Bundle _extras = new Bundle();

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(Context context, Type type)
		{
			// The context is ignored; on Android it supplies the package of the named component.
			ComponentType = type;
		}

		/// <summary>The activity class that the intent names, or null for an implicit intent.</summary>
		public Type ComponentType { get; }

		public string Action { get; set; }

		public Android.Net.Uri Data { get; private set; }

		public string DataString => Data?.ToString();

		public string Scheme => Data?.Scheme;

		public string Type { get; private set; }

		public string Package { get; private set; }

		public ActivityFlags Flags { get; private set; }

		/// <summary>Null while no extra is put, as on Android.</summary>
		public Bundle Extras => _extras.Count == 0 ? null : _extras;

		public Intent PutExtra(string name, string value) { _extras.Put(name, value); return this; }

		public Intent PutExtra(string name, int value) { _extras.Put(name, value); return this; }

		public Intent PutExtra(string name, long value) { _extras.Put(name, value); return this; }

		public Intent PutExtra(string name, string[] value) { _extras.Put(name, value); return this; }

		public Intent PutExtra(string name, Java.Lang.Object value) { _extras.Put(name, value); return this; }

		public string GetStringExtra(string name) => _extras.GetString(name);

		public string[] GetStringArrayExtra(string name) => _extras.GetStringArray(name);

		/// <summary>
		/// SetData and SetType keep each other's value here; on Android each clears the other, and
		/// only SetDataAndType sets both.
		/// </summary>
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }

		public Intent SetType(string type) { Type = type; return this; }

		public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

		public Intent SetPackage(string packageName) { Package = packageName; return this; }

		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.PutExtra(ExtraIntent, target);
			chooser.PutExtra(ExtraTitle, title);
			return chooser;
		}

		public override string ToString() => $"Intent {{ act={Action} dat={DataString} typ={Type} cmp={ComponentType?.Name} }}";
	}

	/// <summary>Reads content and file URIs as local files; content URIs are looked up in ContentFiles first.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		/// <summary>content:// URIs that the stand-in system serves, mapped to local files.</summary>
		public static Dictionary<string, string> ContentFiles { get; } = new Dictionary<string, string>();

		private static string LocalPath(Android.Net.Uri uri) => ContentFiles.TryGetValue(uri.ToString(), out string path) ? path : uri.Path;

		public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(LocalPath(uri));

		/// <summary>
		/// The projection, selection and sort order are ignored, so the cursor always has these two
		/// columns and one row; Android's provider answers with the columns asked for.
		/// </summary>
		public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			string path = LocalPath(uri);
			if (!File.Exists(path))
			{
				return null;
			}
			return new Android.Database.ListCursor(new[] { "_display_name", "_size" }, new object[] { Path.GetFileName(path), new FileInfo(path).Length });
		}

		public string GetType(Android.Net.Uri uri)
		{
			// The type is guessed from the file extension, with application/octet-stream when
			// unknown; Android asks the content provider and gives null when the type is unknown.
			switch (Path.GetExtension(LocalPath(uri) ?? string.Empty).ToLowerInvariant())
			{
				case ".pdf": return "application/pdf";
				case ".png": return "image/png";
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".txt": return "text/plain";
				default: return "application/octet-stream";
			}
		}
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
	}

	public class ClipData : Java.Lang.Object
	{
		private readonly List<Item> _items = new List<Item>();

		public string Label { get; private set; }

		public static ClipData NewPlainText(string label, string text)
		{
			var data = new ClipData { Label = label };
			data._items.Add(new Item { Text = text });
			return data;
		}

		public Item GetItemAt(int index) => _items[index];

		public class Item : Java.Lang.Object
		{
			public string Text { get; internal set; }
		}
	}

	public class DialogClickEventArgs : EventArgs
	{
		public int Which { get; set; }
	}
}

namespace Android.Content.PM
{
	public enum Permission
	{
		Denied = -1,
		Granted = 0
	}

	[Flags]
	public enum PackageInfoFlags
	{
		MetaData = 128,
		MatchDefaultOnly = 65536
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128,
		ScreenSize = 1024
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
	}

	public class ApplicationInfo : Java.Lang.Object
	{
		public Bundle MetaData { get; set; }
		public string DataDir { get; set; }
	}

	public class ResolveInfo : Java.Lang.Object
	{
	}

	public class PackageManager : Java.Lang.Object
	{
		/// <summary>
		/// Any package name gets an answer here, where Android throws
		/// PackageManager.NameNotFoundException for one that is not installed.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
			new PackageInfo { PackageName = packageName, VersionName = AndroidSystem.VersionName };

		/// <summary>Meta-data values that are whole numbers come back as ints, as Android stores them.</summary>
		public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
		{
			// The flags are ignored, so meta-data is always filled in; Android leaves MetaData
			// null unless the MetaData flag is asked for.
			var metaData = new Bundle();
			foreach (KeyValuePair<string, string> entry in AndroidSystem.MetaData)
			{
				if (int.TryParse(entry.Value, out int number))
				{
					metaData.PutInt(entry.Key, number);
				}
				else
				{
					metaData.PutString(entry.Key, entry.Value);
				}
			}
			Directory.CreateDirectory(AndroidSystem.DataDir);
			return new ApplicationInfo { MetaData = metaData, DataDir = AndroidSystem.DataDir };
		}

		/// <summary>
		/// The stand-in device is a phone: its dialer answers a DIAL intent (it takes the number through
		/// AndroidSystem.ExternalIntent); no other activity answers an implicit intent.
		/// </summary>
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) =>
			intent.Action == Intent.ActionDial ? new List<ResolveInfo> { new ResolveInfo() } : new List<ResolveInfo>();
	}
}

namespace Android.Content.Res
{
	/// <summary>The app's assets, read from a folder.</summary>
	public class AssetManager : Java.Lang.Object
	{
		private readonly string _folder;

		public AssetManager(string folder)
		{
			_folder = folder;
		}

		internal string PathOf(string name) => Path.Combine(_folder, name);

		public Stream Open(string fileName) => File.OpenRead(PathOf(fileName));
	}

	public class Resources : Java.Lang.Object
	{
		public static Resources System { get; } = new Resources();

		public Android.Util.DisplayMetrics DisplayMetrics => Android.Util.DisplayMetrics.Current();
	}
}
