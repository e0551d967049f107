/*
 * Implements the app's file-system service on Android by passing calls to System.IO, casting the
 * shared FileMode and AccessType enums onto their System.IO counterparts. Asset files are opened
 * through a static AssetManager, while embedded resources come from the assembly holding
 * AppConstants unless another assembly is passed. TempPath is fixed at construction to the given
 * context's cache directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using System.Reflection;
using VelbeVik;
using VelbeVik.Services.FileSystem;
using DRAVEVIO.DRASALIN.Common.Utilities;
using AccessType = VelbeVik.Services.FileSystem.AccessType;
using FileMode = VelbeVik.Services.FileSystem.FileMode;

namespace App1.IoCImplementations
{
	public class FileSystem : IFileSystem
	{
		/// <summary>
		/// Must be assigned before GetResourceFile is called, since that method opens assets
		/// through it.
		/// </summary>
		public static AssetManager AssetManager;

		public FileSystem(Context context)
		{
			TempPath = context.CacheDir.AbsolutePath;
		}

		public bool FileExists(string filePath)
		{
			return File.Exists(filePath);
		}

		public bool DirectoryExists(string directoryPath)
		{
			return Directory.Exists(directoryPath);
		}

		public Stream GetFile(string filePath, FileMode fileMode, AccessType accessType)
		{
			// The casts keep the numeric enum values, so the shared FileMode and AccessType
			// members must line up with System.IO.FileMode and FileAccess; FileShare.Read lets
			// others read the file while this stream is open.
			return File.Open(filePath, (System.IO.FileMode)fileMode, (global::System.IO.FileAccess)accessType, FileShare.Read);
		}

		public Stream GetUnbufferedFile(string filePath, FileMode fileMode, AccessType accessType)
		{
			// A buffer size of 1 turns off FileStream's internal buffering, and for writable
			// streams WriteThrough asks the OS to write through its cache as well.
			const int bufferSize = 1;
			FileOptions fileOptions;
			if (accessType == AccessType.ReadWrite || accessType == AccessType.Write)
			{
				fileOptions = FileOptions.WriteThrough;
			}
			else
			{
				fileOptions = FileOptions.None;
			}
			return new FileStream(filePath, (System.IO.FileMode)fileMode, (global::System.IO.FileAccess)accessType, FileShare.Read, bufferSize, fileOptions);
		}

		public Stream GetResourceFile(string filePath)
		{
			return AssetManager.Open(filePath);
		}

		public Stream CreateFile(string filePath)
		{
			return File.Open(filePath, System.IO.FileMode.Create, global::System.IO.FileAccess.Write, FileShare.Read);
		}

		public void CreateEmptyDirectory(string directoryPath)
		{
			if (string.IsNullOrEmpty(directoryPath))
			{
				return;
			}

			// An existing directory is emptied and deleted, subdirectories included by the
			// recursive Delete, so callers lose any previous contents and always get an empty
			// directory.
			if (Directory.Exists(directoryPath))
			{
				var files = Directory.GetFiles(directoryPath);
				foreach (var file in files)
				{
					File.Delete(file);
				}

				Directory.Delete(directoryPath, true);
			}

			Directory.CreateDirectory(directoryPath);
		}

		public void SaveFile(string filePath, byte[] fileContent)
		{
			// FileMode.Create truncates an existing file, so afterwards it holds exactly
			// fileContent.
			using (var file = File.Open(filePath, System.IO.FileMode.Create, global::System.IO.FileAccess.Write))
			{
				file.Write(fileContent, 0, fileContent.Length);
			}
		}

		public void CopyFile(string sourcePath, string destinationPath, bool overwrite = false)
		{
			File.Copy(sourcePath, destinationPath, overwrite);
		}

		public void DeleteFile(string filePath)
		{
			File.Delete(filePath);
		}

		public void MoveFile(string sourcePath, string destinationPath)
		{
			File.Move(sourcePath, destinationPath);
		}

		public string GetFileExtension(string filePath)
		{
			return Path.GetExtension(filePath);
		}

		public long GetFileSize(string filename)
		{
			return new FileInfo(filename).Length;
		}

		public System.IO.Stream OpenGZipStream(System.IO.Stream stream, bool compress)
		{
			return new GZipStream(stream, compress ? CompressionMode.Compress : CompressionMode.Decompress);
		}

		public IEnumerable<string> Files(string dir)
		{
			if (string.IsNullOrEmpty(dir) || !DirectoryExists(dir))
			{
				return Enumerable.Empty<string>();
			}

			return Directory.EnumerateFiles(dir);
		}

		public DateTime GetLastWriteTimeUtc(string filePath)
		{
			// Returns DateTime.MinValue for a missing file, giving callers one value to test for.
			if (!File.Exists(filePath))
			{
				return DateTime.MinValue;
			}

			return File.GetLastWriteTimeUtc(filePath);
		}

		public Stream GetResourceStream(string name, Assembly assembly = null)
		{
			if (assembly == null)
			{
				assembly = typeof(AppConstants).Assembly;
			}
			return assembly.GetManifestResourceStream(name);
		}

		public string TempPath { get; }

		/// <summary>
		/// Copies in 81920-byte chunks until Read returns 0; File.Create truncates any existing
		/// file at path. Any exception, while opening or copying, yields false, leaving whatever
		/// was already written, and the caller's stream is never disposed here.
		/// </summary>
		public bool CopyStreamToFile(Stream stream, string path)
		{
			try
			{
				using (var stmOut = File.Create(path))
				{
					var bytes = new byte[81920];

					int numBytesRead;
					while ((numBytesRead = stream.Read(bytes, 0, bytes.Length)) > 0)
					{
						stmOut.Write(bytes, 0, numBytesRead);
					}
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Needs an exact, case-sensitive manifest resource name and always looks in the
		/// AppConstants assembly.
		/// </summary>
		public bool CheckIfFileExistsInResources(string filename)
		{
			return typeof(AppConstants).Assembly.GetManifestResourceNames().Any(x => x.Equals(filename));

		}
	}
}
