// Stand-in for the Java.* part of Mono.Android (Java.Lang, Java.IO, Java.Net, Java.Util): only the members that 004 calls.
// Streams, files and URL connections do their work with System.IO and HttpClient.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace Java.Lang
{
	public interface ICharSequence
	{
	}

	/// <summary>Root of every Android object; Dispose releases nothing but runs the Dispose(bool) override.</summary>
	public class Object : IDisposable
	{
		public Object()
		{
		}

		/// <summary>
		/// Both arguments are ignored in this stub, unlike Mono.Android, which wraps the given JNI
		/// handle.
		/// </summary>
		public Object(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public class String : Object, ICharSequence
	{
		private readonly string _value;

		public String(string value)
		{
			_value = value;
		}

		public override string ToString() => _value;
	}

	public class ArrayIndexOutOfBoundsException : Exception
	{
	}
}

namespace Java.IO
{
	public class IOException : Exception
	{
		public IOException(string message, Exception inner = null) : base(message, inner)
		{
		}
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException(string message, Exception inner = null) : base(message, inner)
		{
		}
	}

	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public string Path { get; }

		/// <summary>
		/// GetFullPath also folds . and .. segments, unlike java.io.File.getAbsolutePath, which
		/// keeps them.
		/// </summary>
		public string AbsolutePath => System.IO.Path.GetFullPath(Path);

		public string Name => System.IO.Path.GetFileName(Path);

		public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

		public long Length() => System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : 0;
	}

	/// <summary>A Java input stream over a .NET stream.</summary>
	public class InputStream : Java.Lang.Object
	{
		protected readonly System.IO.Stream Stream;

		public InputStream(System.IO.Stream stream)
		{
			Stream = stream;
		}

		internal System.IO.Stream BaseStream => Stream;

		public async Task<int> ReadAsync(byte[] buffer, int offset, int count)
		{
			try
			{
				// At the end of the stream this gives 0, as .NET streams do, unlike Java's read,
				// which gives -1.
				return await Stream.ReadAsync(buffer, offset, count);
			}
			catch (Exception e) when (e is System.IO.IOException || e is HttpRequestException)
			{
				throw new IOException(e.Message, e);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Stream.Dispose();
			}
		}
	}

	public class BufferedInputStream : InputStream
	{
		public BufferedInputStream(InputStream inner) : base(new System.IO.BufferedStream(inner.BaseStream))
		{
		}
	}

	public class OutputStream : Java.Lang.Object
	{
		protected readonly System.IO.Stream Stream;

		public OutputStream(System.IO.Stream stream)
		{
			Stream = stream;
		}

		public Task WriteAsync(byte[] buffer, int offset, int count) => Stream.WriteAsync(buffer, offset, count);

		public Task FlushAsync() => Stream.FlushAsync();

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Stream.Dispose();
			}
		}
	}

	public class FileOutputStream : OutputStream
	{
		public FileOutputStream(string path, bool append = false) : base(OpenFile(path, append))
		{
		}

		// As in Java, a file that can't be opened for any reason gives a FileNotFoundException.
		private static System.IO.Stream OpenFile(string path, bool append)
		{
			try
			{
				return new System.IO.FileStream(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write);
			}
			catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
			{
				throw new FileNotFoundException(e.Message, e);
			}
		}
	}

}

namespace Java.Net
{
	public class URL : Java.Lang.Object
	{
		private readonly string _url;

		public URL(string url)
		{
			// Any string is kept here, unlike Java's URL constructor, which throws
			// MalformedURLException for a string it can't parse.
			_url = url;
		}

		// An http(s) URL opens an HttpURLConnection, as on Android.
		public URLConnection OpenConnection() => new HttpURLConnection(_url);

		public override string ToString() => _url;
	}

	/// <summary>An HTTP GET through HttpClient; ConnectAsync sends the request and reads the headers.</summary>
	public class URLConnection : Java.Lang.Object
	{
		private static readonly HttpClient Client = new HttpClient();
		private readonly HttpRequestMessage _request;
		protected HttpResponseMessage _response;

		internal URLConnection(string url)
		{
			_request = new HttpRequestMessage(HttpMethod.Get, url);
		}

		public void SetRequestProperty(string key, string value)
		{
			// A key that is already set gets a second value here, unlike Java's
			// setRequestProperty, which replaces the value.
			_request.Headers.TryAddWithoutValidation(key, value);
		}

		// As on Android, an error status does not fail the connect; a host that can't be resolved or reached does.
		public async Task ConnectAsync()
		{
			try
			{
				_response = await Client.SendAsync(_request, HttpCompletionOption.ResponseHeadersRead);
			}
			catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError)
			{
				throw new UnknownHostException(e.Message, e);
			}
			catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.ConnectionError)
			{
				throw new ConnectException(e.Message, e);
			}
			catch (HttpRequestException e)
			{
				throw new Java.IO.IOException(e.Message, e);
			}
		}

		/// <summary>
		/// Before ConnectAsync this gives -1 instead of connecting as Java does, and a length above
		/// int.MaxValue wraps instead of giving -1.
		/// </summary>
		public int ContentLength => (int)(_response?.Content.Headers.ContentLength ?? -1);

		// As on Android, a status of 400 or above gives a FileNotFoundException here.
		public Java.IO.InputStream InputStream => (int)_response.StatusCode >= 400
			? throw new Java.IO.FileNotFoundException(_request.RequestUri.ToString())
			: new Java.IO.InputStream(_response.Content.ReadAsStream());
	}

	public class HttpURLConnection : URLConnection
	{
		internal HttpURLConnection(string url) : base(url)
		{
		}

		/// <summary>
		/// Before ConnectAsync this throws NullReferenceException, unlike Java's getResponseCode,
		/// which connects first.
		/// </summary>
		public HttpStatus ResponseCode => (HttpStatus)(int)_response.StatusCode;
	}

	/// <summary>Only the codes that 004 names.</summary>
	public enum HttpStatus
	{
		Partial = 206
	}

	public class UnknownHostException : Java.IO.IOException
	{
		public UnknownHostException(string message, Exception inner = null) : base(message, inner)
		{
		}
	}

	public class ConnectException : Java.IO.IOException
	{
		public ConnectException(string message, Exception inner = null) : base(message, inner)
		{
		}
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		private readonly CultureInfo _culture;

		private Locale(CultureInfo culture)
		{
			_culture = culture;
		}

		public static Locale Default => new Locale(CultureInfo.CurrentCulture);

		public string Language => _culture.TwoLetterISOLanguageName == "iv" ? "en" : _culture.TwoLetterISOLanguageName;

		public string Country
		{
			get
			{
				try
				{
					return new RegionInfo(_culture.Name).TwoLetterISORegionName;
				}
				catch (ArgumentException)
				{
					return string.Empty;
				}
			}
		}
	}
}
