/*
 * Exposes existence checks and whole-file byte reads for the main and backup SQLite database
 * files, with both paths asked afresh on every call from a connection provider created in the
 * constructor; the assembly attribute below registers the class with Xamarin.Forms'
 * DependencyService.
 */
using System.IO;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.Utilities.DebugDatabase;

[assembly: Xamarin.Forms.Dependency(typeof(App1.IoCImplementations.DebugDatabaseReader))]

namespace App1.IoCImplementations
{
	public class DebugDatabaseReader : IDebugDatabaseReader
	{
		private readonly ISQLiteConnectionProvider _sqLiteConnectionProvider;

		public DebugDatabaseReader()
		{
			_sqLiteConnectionProvider = new SQLiteConnectionProvider();
		}

		public bool IsBackupDatabaseExists()
		{
			return File.Exists(GetBackupDbPath());
		}

		public bool IsDatabaseExists()
		{
			return File.Exists(GetDbPath());
		}

		/// <summary>
		/// File.ReadAllBytes throws when the file is absent, so check IsBackupDatabaseExists first;
		/// the same holds for ReadDatabase and IsDatabaseExists.
		/// </summary>
		public byte[] ReadBackupDatabase()
		{
			return File.ReadAllBytes(GetBackupDbPath());
		}

		public byte[] ReadDatabase()
		{
			return File.ReadAllBytes(GetDbPath());
		}

		private string GetBackupDbPath()
		{
			return _sqLiteConnectionProvider.GetDatabaseBackupFilePath();
		}

		private string GetDbPath()
		{
			return _sqLiteConnectionProvider.GetDatabaseFilePath();
		}
	}
}
