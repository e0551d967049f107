/*
 * Builds three profile sections from the service's item lists and the one profile object fetched
 * at construction, and hands each section a callback that copies its selection into that profile
 * and saves it at once. Proceed and Skip instead copy all three selections without saving, save
 * the profile once, mark What's New as seen and hidden, and then show the content download view.
 * Every save goes through SaveProfile, which also refreshes the notification registration. The
 * filter-products checkbox writes straight into the same profile and saves it on its own.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Notification;
using VelbeVik.Services.UserProfile;
using VelbeVik.SubViews.MyProfile;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;
using VelbeVik.Services.Tracking;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Services.WhatsNew;
using VelbeVik.Services.Navigation;
using Actions = DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics.Actions;
using System;


namespace VelbeVik.SubViews.InitialLoad.ViewModels
{
    /// <summary>
    /// First-run profile screen where the user picks industries, product groups and relationships,
    /// then moves on to the content download.
    /// </summary>
    public class UserPreferencesViewModel : ViewModelBase
    {
        public readonly MyProfileSectionViewModel IndustriesSectionViewModel;
        public readonly MyProfileSectionViewModel ProductGroupSectionViewModel;
        public readonly MyProfileSectionViewModel RelationshipSectionViewModel;
        private readonly INavigator _navigator;
        private readonly IUrlGenerator _urlGenerator;
        private readonly INotificationServiceProxy _notificationsService;
        /// <summary>
        /// The single profile instance that every Save method mutates and SaveProfile persists, so
        /// changes from the different sections accumulate in it.
        /// </summary>
        private readonly UserProfile _profile;
        private readonly ITrackingService _trackingService;
        private readonly IWhatsNewService _whatsNewService;
        private readonly IUserProfileService _userProfileService;
        private readonly IUserCurrentSettings _userCurrentSettings;

        /// <summary>
        /// Read by the CanExecute delegates of Proceed, Skip and Back; shown code only ever sets it
        /// to true.
        /// </summary>
        private bool _isBusy;
        private readonly object _lockObject = new object();

        public UserPreferencesViewModel(
            INavigator navigator,
            IUrlGenerator urlGenerator,
            IUserProfileService userProfileService,
            INotificationServiceProxy notificationServiceProxy,
            ITrackingService trackingService,
            IMyProfileService myProfileService,
            IWhatsNewService whatsNewService,
            IUserCurrentSettings userCurrentSettings
            )
        {
            _navigator = navigator;
            _urlGenerator = urlGenerator;
            _whatsNewService = whatsNewService;
            _userProfileService = userProfileService;
            // Fetched once here; later saves write this same object back instead of reloading it.
            _profile = userProfileService.GetCurrentProfile();
            _notificationsService = notificationServiceProxy;
            _userCurrentSettings = userCurrentSettings;
            _trackingService = trackingService;
            // Proceed and Skip run the same save-and-continue path; both are disabled while
            // _isBusy is set.
            ProceedButtonCommand = new DelegateCommand(async () => await SaveAndProceedAction(), () => !_isBusy);
            // Because Skip runs the same path as Proceed, skipping still saves whatever is
            // currently selected in the three sections.
            SkipButtonCommand = new DelegateCommand(async () => await SaveAndProceedAction(), () => !_isBusy);
            GoToThePrivatePolicySiteCommand = new DelegateCommand(async () => await GoToThePrivatePolicySite());
            NavigateBackCommand = new DelegateCommand(async () => await _navigator.NavigateBack(), () => !_isBusy);

            // Materialised once so the FirstOrDefault check for each stored key below does not
            // enumerate the service result again.
            var allIndustries = myProfileService.GetIndustries().ToList();

            // Stored keys that no longer match an available item are dropped, so the section only
            // starts with valid selections.
            IndustriesSectionViewModel = new MyProfileSectionViewModel(allIndustries,
                _profile.SelectedIndustryKeys.Where(selected =>
                    allIndustries.FirstOrDefault(keys => keys.Item1 == selected) != null),
                    () => SaveIndustries());

            var allRelationships = myProfileService.GetRelationships();
            var isDistributor = _userProfileService.GetDistributorKey();
            // ToList makes the selection mutable for the distributor adjustment below; for
            // example, stored keys ["A", "ChannelDistributor"] with the flag unset become ["A"].
            var selectedRelationships = _profile.SelectedRelationshipKeys
                .Where(selected => allRelationships.FirstOrDefault(keys => keys.Item1 == selected) != null).ToList();

            // The "ChannelDistributor" relationship always follows the distributor flag from the
            // profile service: it is added when the flag is set and removed when it is not,
            // whatever the stored profile says.
            if (isDistributor)
            {
                if (!selectedRelationships.Contains("ChannelDistributor"))
                    selectedRelationships.Add("ChannelDistributor");
            }
            else
            {
                selectedRelationships.RemoveAll(s => s == "ChannelDistributor");
            }
            RelationshipSectionViewModel = new MyProfileSectionViewModel(allRelationships, selectedRelationships,
                () => SaveRelationship());

            var allProductGroups = myProfileService.GetProductGroups().ToList();

            ProductGroupSectionViewModel = new MyProfileSectionViewModel(allProductGroups,
                _profile.SelectedProductGroupKeys.Where(selected => allProductGroups.FirstOrDefault(item => item.Item1 == selected) != null),
                () => SaveProductGroups());
            // A null FilterProducts in the stored profile starts the checkbox unchecked (false).
            this.FilterProductsCheckBoxSelected = _profile.FilterProducts.GetValueOrDefault();
        }

        public DelegateCommand ProceedButtonCommand { get; }
        public DelegateCommand GoToThePrivatePolicySiteCommand { get; }

        public DelegateCommand SkipButtonCommand { get; }
        public DelegateCommand NavigateBackCommand { get; set; }

        public bool FilterProductsCheckBoxSelected { get; set; }

        /// <summary>
        /// _isBusy is never cleared here, so after one tap the buttons stay disabled, which blocks
        /// a second save and navigation.
        /// </summary>
        private async Task SaveAndProceedAction()
        {
            lock (_lockObject)
            {
                _isBusy = true;
            }
            // Each section is copied into the profile without its own save; one SaveProfile then
            // persists everything and registers notifications once.
            await SaveIndustries(false);
            // Product groups are copied after industries and before relationships; only
            // SaveRelationship also updates the distributor config key.
            await SaveProductGroups(false);
            await SaveRelationship(false);
            await SaveProfile();

            // Navigation happens only after SaveProfile has finished, including the notification
            // re-registration.
            await ProceedAction();
        }

        /// <summary>
        /// Sets _isBusy again; when reached through SaveAndProceedAction the flag is already true,
        /// so this changes nothing there.
        /// </summary>
        private async Task ProceedAction()
        {
            lock (_lockObject)
            {
                _isBusy = true;
            }
            await UpdateWhatsNewVersion();
            // Unlike the country selector page, no download size is passed in the navigation
            // parameter here.
            await _navigator.ShowView(NavigationTypeKey.ContentDownloadView, new ContentDownloadPageNavigationParameter(true), true, false, false, false);
        }

        private async Task UpdateWhatsNewVersion()
        {
            await _whatsNewService.MarkAsSeen();
            await _whatsNewService.MarkAsHidden();
            // UpdateValues runs only after both marks have been awaited.
            _whatsNewService.UpdateValues();
        }

        private async Task SaveIndustries(bool save = true)
        {
            _profile.SelectedIndustryKeys = IndustriesSectionViewModel.SelectedItems;

            // The event text is the description plus the keys joined by ", ", so selected keys
            // ["A", "B"] give "<description>: A, B".
            _trackingService.TrackEvent(EventsToTrack.ProfileSelectIndustry.GetDescription() + ": " + string.Join(", ", IndustriesSectionViewModel.SelectedItems.ToArray()));
            // Only industries are also sent to Google Analytics; relationships and product groups
            // go only to the tracking service.
            GoogleAnalyticsGateway.TrackAction(Actions.ProfileSelectedValues,
                string.Join(", ", IndustriesSectionViewModel.SelectedItems.ToArray()));
            if (save)
            {
                await SaveProfile();
            }
        }

        private async Task SaveRelationship(bool save = true)
        {
            // The selection is stored before the distributor key is updated and before any save,
            // so the saved profile and the key agree.
            _profile.SelectedRelationshipKeys = RelationshipSectionViewModel.SelectedItems;
            // Keeps the distributor config key in line with whether "ChannelDistributor" is
            // selected.
            await SetDistributorConfigKeyValue(RelationshipSectionViewModel.SelectedItems.Contains("ChannelDistributor"));
            _trackingService.TrackEvent(EventsToTrack.ProfileSelectRelationship.GetDescription() + ": " + string.Join(", ", RelationshipSectionViewModel.SelectedItems.ToArray()));
            if (save)
            {
                await SaveProfile();
            }
        }

        public async Task SetDistributorConfigKeyValue(bool value)
        {
            await _userProfileService.SetDistributorConfigKeyValue(value);
        }

        private async Task SaveProductGroups(bool save = true)
        {
            // Same pattern as the other sections: copy into the shared profile, track, and save
            // only when save is true.
            this._profile.SelectedProductGroupKeys = this.ProductGroupSectionViewModel.SelectedItems;

            this._trackingService.TrackEvent(EventsToTrack.ProfileProductGroup.GetDescription() + ": " + string.Join(", ", this.ProductGroupSectionViewModel.SelectedItems.ToArray()));
            if (save)
                await this.SaveProfile();
        }

        public async Task GoToThePrivatePolicySite()
        {
            // The dashboard region decides which privacy policy URL is generated.
            var isChina = await _userCurrentSettings.IsChinaDashboard();
            var url = _urlGenerator.GetPrivatePolicyUrl(isChina);
            await _navigator.ShowBrowser(url, true);
        }

        /// <summary>
        /// The notification registration is marked dirty and refreshed after every save, so
        /// server-side targeting follows the new profile.
        /// </summary>
        private async Task SaveProfile()
        {
            await _userProfileService.SaveProfile(_profile);
            _notificationsService.MarkAsDirty();
            await _notificationsService.RegisterOrUpdate();
        }

        /// <summary>
        /// Saves immediately, separately from Proceed; a later Proceed saves the value again as
        /// part of the same profile object.
        /// </summary>
        public async Task SetFilterProductsConfigKeyValue(bool value)
        {
            this.FilterProductsCheckBoxSelected = value;
            this._profile.FilterProducts = this.FilterProductsCheckBoxSelected;
            await SaveProfile();
        }
    }
}
