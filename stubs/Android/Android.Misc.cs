// Stand-in for Android.Util, Android.Database, Android.Provider, Android.Net and Android.Webkit of Mono.Android: only the
// members that 004 calls. The network state comes from the machine's network interfaces.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Stubs.Android;

namespace Android.Util
{
	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; }
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }

		internal static DisplayMetrics Current() => new DisplayMetrics { Density = AndroidSystem.Density, WidthPixels = AndroidSystem.WidthPixels, HeightPixels = AndroidSystem.HeightPixels };
	}

	/// <summary>Named by an alias in MainActivity; no member is called.</summary>
	public static class Log
	{
	}
}

namespace Android.Database
{
	public interface ICursor : IDisposable
	{
		int GetColumnIndex(string columnName);
		bool MoveToFirst();
		string GetString(int columnIndex);
		void Close();
	}

	/// <summary>A one-row cursor.</summary>
	internal sealed class ListCursor : Java.Lang.Object, ICursor
	{
		private readonly string[] _columns;
		private readonly object[] _row;
		private bool _onRow;

		public ListCursor(string[] columns, object[] row)
		{
			_columns = columns;
			_row = row;
		}

		public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

		public bool MoveToFirst() => _onRow = true;

		public string GetString(int columnIndex)
		{
			if (!_onRow || columnIndex < 0 || columnIndex >= _row.Length)
			{
				throw new IndexOutOfRangeException("CursorIndexOutOfBoundsException: column " + columnIndex);
			}
			return _row[columnIndex]?.ToString();
		}

		public void Close()
		{
		}
	}
}

namespace Android.Provider
{
	public static class CalendarContract
	{
		public static class Events
		{
			public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");
		}
	}

	public static class Settings
	{
		public static class Secure
		{
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		private readonly string _text;

		private Uri(string text)
		{
			_text = text;
		}

		public static Uri Parse(string text) => new Uri(text);

		public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

		public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment == null ? string.Empty : "#" + fragment));

		public string Scheme
		{
			get
			{
				int colon = _text.IndexOf(':');
				int slash = _text.IndexOf('/');
				return colon > 0 && (slash < 0 || colon < slash) ? _text.Substring(0, colon) : null;
			}
		}

		/// <summary>The decoded path: after the authority of a hierarchical URI, or the whole text of a relative one.</summary>
		public string Path
		{
			get
			{
				string rest = Scheme == null ? _text : _text.Substring(Scheme.Length + 1);
				if (rest.StartsWith("//"))
				{
					int slash = rest.IndexOf('/', 2);
					rest = slash < 0 ? string.Empty : rest.Substring(slash);
				}
				else if (Scheme != null)
				{
					return null;
				}
				int end = rest.IndexOfAny(new[] { '?', '#' });
				return System.Uri.UnescapeDataString(end < 0 ? rest : rest.Substring(0, end));
			}
		}

		public override string ToString() => _text;
	}

	public enum TransportType
	{
		Cellular = 0,
		Wifi = 1,
		Ethernet = 3,
		Vpn = 4
	}

	public enum ConnectivityType
	{
		Mobile = 0,
		Wifi = 1
	}

	public class Network : Java.Lang.Object
	{
	}

	/// <summary>The stand-in phone is on Wi-Fi while the machine has a network interface that is up.</summary>
	public class NetworkCapabilities : Java.Lang.Object
	{
		/// <summary>
		/// Only Wifi gives true, so Cellular, Ethernet and Vpn give false even on a host that is on
		/// Ethernet, unlike Android, which reports the real transports of the network.
		/// </summary>
		public bool HasTransport(TransportType transportType) => transportType == TransportType.Wifi;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		/// <summary>
		/// Always true, and the type is always Wifi, whereas Android reports the real state and
		/// type of the active network.
		/// </summary>
		public bool IsConnected => true;

		public ConnectivityType Type => ConnectivityType.Wifi;
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		private static bool IsUp() => NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up);

		public Network ActiveNetwork => IsUp() ? new Network() : null;

		public NetworkInfo ActiveNetworkInfo => IsUp() ? new NetworkInfo() : null;

		public NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities();
	}
}

namespace Android.Webkit
{
	public interface IWebResourceRequest
	{
		Android.Net.Uri Url { get; }
	}

	public class WebSettings : Java.Lang.Object
	{
		public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 10) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/83.0.4103.106 Mobile Safari/537.36";

		public bool JavaScriptEnabled { get; set; }
	}

	public class WebView : Android.Views.View
	{
		public WebView(Android.Content.Context context) : base(context)
		{
		}

		public WebSettings Settings { get; } = new WebSettings();

		public WebViewClient Client { get; private set; }

		public void SetWebViewClient(WebViewClient client) => Client = client;

		public void SetInitialScale(int scale)
		{
		}
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
	}

	public class CookieManager : Java.Lang.Object
	{
		public static CookieManager Instance { get; } = new CookieManager();

		/// <summary>
		/// Removes nothing and never calls the callback, unlike Android, which clears the cookies
		/// and reports the result to the callback.
		/// </summary>
		public void RemoveAllCookies(Java.Lang.Object callback)
		{
		}
	}
}
