using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Download;
using VelbeVik.Services.Document;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Network;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities.Url;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;
using Newtonsoft.Json;

namespace VelbeVik.VmServices.Notification
{
	/// <summary>
	///     Notification service implementaion for all application targets.
	/// </summary>
	public class NotificationService : INotificationService
	{
		private const string DefaultLastModifiedDate = "2001-01-01 01:01:01";

		// a dirty flag set if data has changed/added since last update
		private static bool _isDirty = true;
		private static readonly SemaphoreSlim SendSemaphore = new SemaphoreSlim(1, 1);

		private readonly IUrlGenerator _urlGenerator;
		private readonly INetworkManager _networkManager;
		private readonly IDownloadService _downloadService;
		private readonly IUnitOfWorkFactory _unitOfWorkFactory;
		private readonly IUserProfileService _userProfileService;
		private readonly IUserCurrentSettings _userCurrentSettings;
		private readonly ILocalDocumentService _localDocumentsService;
		private readonly IAuthenticationManager _authenticationManager;

		/// <summary>
		///     Initializes a new instance of the <see cref="NotificationService" /> class.
		/// </summary>
		/// <param name="urlGenerator">UrlGenerator instance.</param>
		/// <param name="networkManager">NetworkManager instance.</param>
		/// <param name="downloadService">DownloadService instance.</param>
		/// <param name="unitOfWork">UnitOfWork instance.</param>
		/// <param name="userProfileService">UserProfileService instance.</param>
		/// <param name="userCurrentSettings">UserCurrentSettings instance.</param>
		/// <param name="localDocumentService">Documents service instance.</param>
		/// <param name="authenticationManager">IAuthenticationManager instance.</param>
		public NotificationService(
			IUrlGenerator urlGenerator,
			INetworkManager networkManager,
			IDownloadService downloadService,
			IUnitOfWorkFactory unitOfWork,
			IUserProfileService userProfileService,
			IUserCurrentSettings userCurrentSettings,
			ILocalDocumentService localDocumentService,
			IAuthenticationManager authenticationManager)
		{
			_urlGenerator = urlGenerator;
			this._networkManager = networkManager;
			this._downloadService = downloadService;
			this._unitOfWorkFactory = unitOfWork;
			this._userProfileService = userProfileService;
			this._userCurrentSettings = userCurrentSettings;
			this._localDocumentsService = localDocumentService;
			this._authenticationManager = authenticationManager;
		}

		/// <summary>
		///     Register or Update AppInstance on Http Server.
		/// </summary>
		/// <returns></returns>
		public async Task RegisterOrUpdate(bool updateInProgress = false)
		{
            // The dirty check runs before the semaphore is taken, so two callers can both pass it;
            // the semaphore then runs them one after the other, and the second sends the same data
            // again.
            if (!_isDirty && !updateInProgress)
            {
                return;
            }

			// The static semaphore serializes sends across every instance of this service, not
			// just this one.
			await SendSemaphore.WaitAsync();

			try
			{
				// unset dirty flag before processing, so changes made during the send keep it set
				_isDirty = false;

				// Profile registration runs before the stored-documents report. If either throws,
				// _isDirty is set again and the next call sends everything again.
				await RegisterOrUpdateApp(updateInProgress);
				await UpdateStoredDocuments(updateInProgress);
			}
			catch
			{
				_isDirty = true;
				throw;
			}
			finally
			{
				SendSemaphore.Release();
			}
		}

		// private task method for updating the app insance
		private async Task RegisterOrUpdateApp(bool updateInProgress = false)
		{
			// The newer server profile is merged first so that the registration below posts the
			// merged profile and its last modified date, not the stale local one.
			await this.SynchronizeProfileAcrossAllDevices(updateInProgress);

			// sends current data to communication model
			var inputDto = new AppInstance();

			// Fetching person registration and profile data
			using (var uow = this._unitOfWorkFactory.Create())
			{
				var settings = new ClientSettingsRepository(uow);

				// Fetching person registration data.
				var allowsNotifications = settings.Get(ClientSettingType.AllowNotifications, true);
				var pushNotificationToken = settings.GetString(ClientSettingType.PushNotificationToken);
				var pushNotificationProvider =
					(PushNotificationProvider) settings.Get(ClientSettingType.PushNotificationProvider, 0);

				var profile = this._userProfileService.GetCurrentProfile();

				// Create dto for post.
				inputDto.AllowsNotifications = allowsNotifications;
				inputDto.CountryCode = this._userCurrentSettings.Country;
				inputDto.LanguageCode = this._userCurrentSettings.Language;
				inputDto.ReceivesInternalNotifications = this._authenticationManager.IsInternalUserLoggedIn;
				inputDto.DeviceId = GoogleAnalyticsClient.InstallationGuid;

				// Fetching profile data.
				inputDto.AppVersion = this._networkManager.GetVersion();
				// Uid must parse as an int whenever a user is logged in; otherwise int.Parse
				// throws and the whole registration is abandoned.
				inputDto.UserId = !this._authenticationManager.IsUserLoggedIn ? null : int.Parse(this._authenticationManager.Uid);
				// Blank tokens are sent as null.
				inputDto.PushToken = string.IsNullOrWhiteSpace(pushNotificationToken) ? null : pushNotificationToken;
				inputDto.NotificationProvider = pushNotificationProvider;
				inputDto.RatedTheApp = profile?.RatedTheApp;
				inputDto.RejectedAppRating = profile?.RejectedAppRating;
				inputDto.RegisteredTrainings = profile?.RegisteredTrainings;
				// When no date has been stored, the fixed default date is sent, so any real server
				// date compares as newer.
				inputDto.UserProfileLastModifiedDate = settings.GetString(ClientSettingType.LastModifiedDate, DefaultLastModifiedDate);
				inputDto.SelectedIndustryKeys = profile?.SelectedIndustryKeys?.ToArray();
				inputDto.Relationship = profile?.SelectedRelationshipKeys?.ToArray();
				inputDto.SelectedProductGroupKeys = profile?.SelectedProductGroupKeys?.ToArray();
				inputDto.FilterProducts = profile?.FilterProducts;
				inputDto.IsDistributor = settings.Get(ClientSettingType.IsDistributor, false);
			}

			var urlContent = this._urlGenerator.GetAppRegistrationUrl();
            var response = await this._downloadService.PostAsync<AppInstance>(urlContent, JsonConvert.SerializeObject(inputDto), updateInProgress);
            if (response == null)
            {
                _isDirty = true;
                return;
            }

            var responseLastModifiedDate = this.ParseLastModifiedDate(inputDto.UserProfileLastModifiedDate, DateTime.UtcNow);
			// The local date parsed from the request stands in for the server's answer only when
			// ours is blank; a blank local value becomes "now", so any server date up to now
			// counts as in sync. The server date is parsed without a default, so a blank or
			// malformed value there throws FormatException or ArgumentNullException.
			var profileIsInSyncWithServer = this.ParseLastModifiedDate(response.UserProfileLastModifiedDate) <= responseLastModifiedDate
				&& (response.SelectedIndustryKeys == null || (inputDto.SelectedIndustryKeys ?? new string[0]).SequenceEqual(response.SelectedIndustryKeys))
				&& (response.Relationship == null || (inputDto.Relationship ?? new string[0]).SequenceEqual(response.Relationship))
				&& (response.SelectedProductGroupKeys == null || (inputDto.SelectedProductGroupKeys ?? new string[0]).SequenceEqual(response.SelectedProductGroupKeys))
				&& inputDto.RatedTheApp == response.RatedTheApp
				&& inputDto.RejectedAppRating == response.RejectedAppRating
				&& inputDto.RegisteredTrainings == response.RegisteredTrainings
				&& inputDto.FilterProducts == response.FilterProducts
				&& inputDto.IsDistributor == response.IsDistributor;

			// When the server echoes back different profile data, the server copy wins and
			// overwrites the local profile.
			if (!profileIsInSyncWithServer)
			{
				await OverwriteUserProfileIndustriesAndRelationships(response, updateInProgress);
			}
		}

		private async Task UpdateStoredDocuments(bool updateInProgress = false)
		{
			var storedDocuments = this._localDocumentsService.Documents();

			using (var uow = this._unitOfWorkFactory.Create())
			{
				var isolatedRepository = new PortfolioContentIsolatedRepository(uow);
				var documentRepo = new DocumentItemRepository(uow);

				// Only documents that are in at least one portfolio and still have a local
				// document item are reported. Distinct removes duplicate DocumentIds, for example
				// when several parts map to the same document.
				var result = storedDocuments
                    .Where(document => isolatedRepository.IsAddedToAnyPortfolio(document.DravevioDocumentId, document.DravevioDocumentPartId))
                    .Select(document => documentRepo.Get(document.DravevioDocumentId, document.DravevioDocumentPartId))
					.Where(documentItem => documentItem != null)
					.Select(documentItem => documentItem.DocumentId)
					.ToList();

				var model = new StoredDocuments
				{
					DeviceId = GoogleAnalyticsClient.InstallationGuid,
					DocumentIds = result.Distinct()
				};

				var urlContent = _urlGenerator.GetStoredDocumentsUpdateUrl();

				await this._downloadService.PostAsync(urlContent, JsonConvert.SerializeObject(model));
			}
		}

		// If the last modified date is empty return a default date
		// If not the value will be used without timezone offset being applied.
		private DateTime ParseLastModifiedDate(string lastModifiedDate, DateTime defaultIfEmpty)
		{
			// SpecifyKind relabels the parsed value as UTC without shifting it. For example,
			// "2001-01-01 01:01:01" stays 01:01:01 and is marked Utc.
			return string.IsNullOrWhiteSpace(lastModifiedDate) ? defaultIfEmpty : DateTime.SpecifyKind(DateTime.Parse(lastModifiedDate), DateTimeKind.Utc);
		}

		// If the last modified date is empty throw an exception
		private DateTime ParseLastModifiedDate(string lastModifiedDate)
		{
			// A null or blank value throws, which is why callers use this overload only for server
			// dates.
			return DateTime.SpecifyKind(DateTime.Parse(lastModifiedDate), DateTimeKind.Utc);
		}

		/// <summary>
		///     Marks data as changed/added - so the next user data send, will also initiate the register / update app instance
		///     method.
		/// </summary>
		public void MarkAsDirty()
		{
			_isDirty = true;
		}

		// Synchronizes the local user profile with the one of the server if the server data is newer.
		private async Task SynchronizeProfileAcrossAllDevices(bool updateInProgress)
		{
			// Anonymous users have no server profile to pull.
			if (!this._authenticationManager.IsUserLoggedIn)
			{
				return;
			}

			var url = this._urlGenerator.GetLoginDataSourceUrl();
			var response = await this._downloadService.PostAsync<AppInstance>(url, string.Empty, updateInProgress);

			if (response == null)
			{
				return;
			}

			// Retrieve local "last modified date" data
			DateTime localLastModifiedDate;
			using (var uow = this._unitOfWorkFactory.Create())
			{
				var settings = new ClientSettingsRepository(uow);
				// The fallback passed here is only reached when the stored string is blank, and it
				// yields the same default date.
				localLastModifiedDate = this.ParseLastModifiedDate(settings.GetString(ClientSettingType.LastModifiedDate, DefaultLastModifiedDate),
					DateTime.Parse(DefaultLastModifiedDate));
			}

			// Compare local and external data - overwrite if external data is newer
			if (this.ParseLastModifiedDate(response.UserProfileLastModifiedDate) > localLastModifiedDate)
			{
				await OverwriteUserProfileIndustriesAndRelationships(response, updateInProgress);
			}
		}
		
		/// <summary>
		///     Loads the user profile from server and stores it on this device.
		/// </summary>
		public async Task GetFromTheServerAndSaveLocallyUserProfile(bool updateInProgress = false)
		{
			var urlContent = this._urlGenerator.GetLoginDataSourceUrl();

			try
			{
                // A null response keeps the local data, as in the merge path. Only
                // HttpRequestException is caught, so other failures propagate.
                var response = await this._downloadService.PostAsync<AppInstance>(urlContent, string.Empty, updateInProgress);
                
				if (response != null)
				{
					await OverwriteUserProfileIndustriesAndRelationships(response, updateInProgress);
				}
			}
			catch (HttpRequestException)
			{
				// Do nothing if there was an error: Use the local data.
			}
		}

		// Synchronizes the local user profile with the data from the server.
		// The profile is stored with it's new SelectedIndustryKeys, SelectedRelationshipKeys, SelectedProductGroupKeys
		// and last modified date.
		private async Task OverwriteUserProfileIndustriesAndRelationships(AppInstance resp, bool updateInProgress)
		{
			var profile = this._userProfileService.GetCurrentProfile();
			// Null arrays from the server clear the local key lists. FilterProducts, by contrast,
			// is only replaced when the server sends a value.
			profile.SelectedIndustryKeys = resp.SelectedIndustryKeys?.ToList();
			profile.SelectedRelationshipKeys = resp.Relationship?.ToList();
			profile.SelectedProductGroupKeys = resp.SelectedProductGroupKeys?.ToList();
			profile.RatedTheApp = resp.RatedTheApp;
			profile.RejectedAppRating = resp.RejectedAppRating;
			profile.RegisteredTrainings = resp.RegisteredTrainings;

			if (resp.FilterProducts != null)
			{
				profile.FilterProducts = resp.FilterProducts;
			}

			// On first run the distributor flag from the server is not applied.
			if (!this._userCurrentSettings.IsApplicationFirstRun)
			{
				await this._userProfileService.SetDistributorConfigKeyValue(resp.IsDistributor);
			}

			// The server's date is saved with the profile, so the next comparison in
			// SynchronizeProfileAcrossAllDevices sees them as equal.
			await this._userProfileService.SaveProfile(profile, updateInProgress, resp.UserProfileLastModifiedDate);
		}

		public async Task UpdatePushToken(string newToken, PushNotificationProvider provider)
		{
			using (var uow = this._unitOfWorkFactory.Create())
			{
				var settings = new ClientSettingsRepository(uow);
				// Both settings are written before the flag is set, so the next RegisterOrUpdate
				// call sends the new token and provider.
				await settings.InsertOrReplace(new ClientSetting(ClientSettingType.PushNotificationToken, newToken));
				await settings.InsertOrReplace(new ClientSetting(ClientSettingType.PushNotificationProvider, provider.GetIndex().ToString()));
			}

			this.MarkAsDirty();
        }
    }
}
