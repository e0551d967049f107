/*
 * Supplies device, app and connectivity details to the shared code on Android. IsConnected first
 * asks Reachability for a network and, only if one is reported, confirms it with a blocking HTTP
 * GET to the direct server's login_sts/confirm path. A true result is reused for up to one second,
 * while a false one is rechecked on every call. The user agent is the system WebView's string with
 * the app name appended, built once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Webkit;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Android.IoCImplementations.Helpers;
using VelbeVik.Services.Network;
using Java.Util;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace App1.IoCImplementations
{
	public class NetworkManager : INetworkManager
	{
		public NetworkManager()
		{
			UserAgent = "User-Agent: Mozilla/5.0 (iPad; U;) AppleWebKit/531.21.10 (KHTML, like Gecko) Mobile/7B405";
			using (var webView = new WebView(Application.Context))
			{
				UserAgent = webView.Settings.UserAgentString + " VelbeVik";
			}
			_previousCheckTime = DateTime.MinValue;
		}

		/// <summary>
		/// Captured once when the type is first initialised, so GetVersion and GetVersionS use
		/// whichever activity was current at that moment.
		/// </summary>
		private static readonly Activity Context = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

		/// <summary>
		/// Static while _isNetworkAvailable belongs to each instance, so all instances share one
		/// timestamp for the one-second hold.
		/// </summary>
		private static DateTime _previousCheckTime;

		private bool _isNetworkAvailable;

		private readonly TimeSpan _holdTime = TimeSpan.FromMilliseconds(1000);

		public bool IsConnected
		{
			get
			{
				bool holdFlag = false;
				NetworkStatus status = Reachability.InternetConnectionStatus();
				if (status != NetworkStatus.NotReachable)
				{
					holdFlag = GetValueOfNetworkAvailabilityFromHeldVariable();
				}
				return status != NetworkStatus.NotReachable && holdFlag;
			}
		}

		public Task<bool> ExecuteApplicationAsync(string url)
		{
			return Task.FromResult(true);
		}

		public string GetVersion()
		{
			return Context.PackageManager
				.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
		}

		public string GetApplicationId()
		{
			return "VelbeVik Android";
		}

		public string UserAgent { get; }

		public void IndexContent(IEnumerable<ContentItem> content)
		{
		}

		public void EnableSleep(bool enable)
		{
		}

		public bool DocumentsVisible => false;

		public string DeviceCountryCode => Locale.Default.Country?.ToUpper();

		public string DeviceLanguageCode => Locale.Default.Language?.ToLower();

		public string DeviceModel => global::Android.OS.Build.Model;

		public string DeviceManufacturer => global::Android.OS.Build.Manufacturer;

		public string OsVersion => global::Android.OS.Build.VERSION.Release;

		internal static string GetVersionS()
		{
			return Context.PackageManager
				.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
		}

		private bool GetValueOfNetworkAvailabilityFromHeldVariable()
		{
			DateTime currentCheckTime = DateTime.Now;
			// While the last result is false, each call makes a fresh request and does not update
			// _previousCheckTime, so right after a false-to-true change the old timestamp forces
			// another request on the next call.
			if (!_isNetworkAvailable)
			{
				return _isNetworkAvailable = CheckNetworkAvailability();
			}
			// Example: a check at 10.0 s returns true; a call at 10.6 s returns true without a
			// request, and one at 11.2 s requests again and restamps the time.
			if (currentCheckTime.Subtract(_previousCheckTime) < _holdTime)
			{
				_isNetworkAvailable = true;
			}
			else
			{
				_isNetworkAvailable = CheckNetworkAvailability();
				_previousCheckTime = DateTime.Now;
			}
			return _isNetworkAvailable;
		}

		private bool CheckNetworkAvailability()
		{
			using (var client = new HttpClient())
			{
				try
				{
					var urlGenerator = Resolver.Resolve<IUrlGenerator>();
					var directServer = urlGenerator.DirectServerUrl;
					// Blocks the calling thread until the response arrives; a non-success status,
					// or any exception from resolving the URL generator or sending the request,
					// ends in false.
					var response = client.GetAsync($"{directServer}login_sts/confirm").ConfigureAwait(false).GetAwaiter()
						.GetResult();
					if (response.IsSuccessStatusCode)
					{
						return true;
					}
				}
				catch (Exception)
				{
					// ignored
				}
			}
			return false;
		}
	}
}
