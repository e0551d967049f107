/*
 * Sends screen and action hits to Google Analytics through a client resolved from the container on
 * first use, and builds hit URLs. Each tracking call first asks the user-settings service whether
 * the app is on the production server or in test tracking mode. Only then does it log a debug line
 * and hand the user id and data to the client. The client, the settings service and the logger are
 * each cached in static fields after their first resolve.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;

namespace DRAVEVIO.DRASALIN.Common.Gateways
{
	[ExcludeFromCodeCoverage]
	public static class GoogleAnalyticsGateway
	{
		/// <summary>
		/// Volatile so that a thread which reads a non-null _client also sees the finished object,
		/// which the double-checked lock below depends on.
		/// </summary>
		private static volatile GoogleAnalyticsReliableClient _client;
		private static readonly object SyncRoot = new object();
		private static IUserCurrentSettingsGatewayService _settingsService;
		private static ISimpleLogger _simpleLogger;

		private static GoogleAnalyticsReliableClient ClientInstance
		{
			get
			{
				// The outer check skips the lock once the client exists; the inner check stops two
				// threads that both saw null from resolving it twice.
				if (_client == null)
				{
					lock (SyncRoot)
					{
						if (_client == null)
						{
							_client = Resolver.Resolve<GoogleAnalyticsReliableClient>();
						}
					}
				}

				return _client;
			}
		}

		/// <summary>
		/// Unlike ClientInstance, no lock is taken here; the field is filled on first use and then
		/// reused. GetSimpleLogger works the same way.
		/// </summary>
		private static IUserCurrentSettingsGatewayService GetCurrentUserSettingsService()
		{
			if (_settingsService == null)
			{
				_settingsService = Resolver.Resolve<IUserCurrentSettingsGatewayService>();
			}
			return _settingsService;
		}

		private static ISimpleLogger GetSimpleLogger()
		{
			if (_simpleLogger == null)
			{
				_simpleLogger = Resolver.Resolve<ISimpleLogger>();
			}
			return _simpleLogger;
		}

		/// <summary>
		/// A hit is sent only when the server is prod or test tracking mode is on. In every
		/// other case the call does nothing, not even logging. The user id is read again for the
		/// log and for the send.
		/// </summary>
		public static void TrackScreen(string screenName, string cid = "")
		{
			if (GetCurrentUserSettingsService().IsOnProdServer() || GetCurrentUserSettingsService().IsTestTrackingModeEnabled())
			{
				GetSimpleLogger()?.Debug($"[GoogleAnalytics] TrackScreen: {screenName} | {cid} | UserId: { GetCurrentUserSettingsService().GetUserId()}");
				ClientInstance?.TrackScreen(GetCurrentUserSettingsService().GetUserId(), screenName, cid);
			}
		}

		/// <summary>
		/// Uses the same prod-or-test-mode gate and the same log-then-send order as TrackScreen.
		/// </summary>
		public static void TrackAction(Actions action, string additionalData = "")
		{
			if (GetCurrentUserSettingsService().IsOnProdServer() || GetCurrentUserSettingsService().IsTestTrackingModeEnabled())
			{
				GetSimpleLogger()?.Debug($"[GoogleAnalytics] TrackAction: {action} | {additionalData} | UserId: { GetCurrentUserSettingsService().GetUserId()}");
				ClientInstance?.TrackAction(GetCurrentUserSettingsService().GetUserId(), action, additionalData);
			}
		}

		/// <summary>
		/// Not gated by server or test mode, so it builds a URL on any server; it returns null when
		/// ClientInstance is null.
		/// </summary>
		public static string PrepareUrl(GaTrackData data)
		{
			return ClientInstance?.PrepareUrl(data);
		}
	}
}
