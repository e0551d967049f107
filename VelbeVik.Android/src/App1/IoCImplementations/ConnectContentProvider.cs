/*
 * Lets other apps read files from this app's folder as read-only streams through a content
 * provider with a fixed authority. Only OpenFile and GetType do real work; insert, query, update
 * and delete return null or zero.
 */
using System.IO;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Runtime;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.FileSystem;

namespace App1.IoCImplementations
{
	[ContentProvider(new[] {"com.dravevio.connect"}, Exported = true)]
	public class ConnectContentProvider : ContentProvider
	{
		public static readonly string Authority = "com.dravevio.connect";
		// OpenFile cuts this URI's string form off the front of each request to get the local
		// path.
		public static readonly global::Android.Net.Uri ContentUri = global::Android.Net.Uri.Parse("content://" + Authority);

		public override int Delete(global::Android.Net.Uri uri, string selection, string[] selectionArgs)
		{
			return 0;
		}

		public override string GetType(global::Android.Net.Uri uri)
		{
			// The type comes from the URI path's extension alone, so a path ending in .pdf is
			// looked up as ".pdf".
			return FileConsts.GetMimeContentType(Path.GetExtension(uri.Path));
		}

		public override global::Android.Net.Uri Insert(global::Android.Net.Uri uri, ContentValues values)
		{
			return null;
		}

		public override bool OnCreate()
		{
			return true;
		}

		public override ParcelFileDescriptor OpenFile(global::Android.Net.Uri uri, string mode)
		{
			var path = uri.ToString().Substring(ContentUri.ToString().Length);  
			// Only files in the app's own folder, which holds what the app opens in other apps, are served.
			var folder = Resolver.Resolve<IPathManager>().GetApplicationPath();
			// GetFullPath resolves ".." parts before the test, and the added separator makes a
			// sibling folder whose name merely starts with the app folder's name fail it.
			if (!File.Exists(path) || !Path.GetFullPath(path).StartsWith(Path.GetFullPath(folder) + Path.DirectorySeparatorChar, System.StringComparison.Ordinal))
			{
				return null;
			}

			return ParcelFileDescriptor.Open(
				new Java.IO.File(path),
				ParcelFileMode.ReadOnly);
		}

		public override ICursor Query(global::Android.Net.Uri uri, string[] projection, string selection,
			string[] selectionArgs, string sortOrder)
		{
			return null;
		}

		public override int Update(global::Android.Net.Uri uri, ContentValues values, string selection,
			string[] selectionArgs)
		{
			return 0;
		}
	}
}
