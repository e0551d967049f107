/*
 * Backs the profile screen where the user picks industries, relationships and product groups of
 * interest and sets a product-filter option. The constructor loads the current profile once and
 * builds a section view model for each list, preselecting the stored choices that are still
 * offered. Each section gets a save callback that copies its selection into the profile, records
 * tracking events and persists the profile through SaveProfile, which also refreshes the
 * notification registration. Selecting the "ChannelDistributor" relationship is mirrored into the
 * distributor configuration key. Leaving the screen writes all three selections and that key once
 * more in the background and asks the dashboard to reload.
 */
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using VelbeVik.Services.Interfaces;

namespace VelbeVik.SubViews.MyProfile
{
    public class MyProfileViewModel : ViewModelBase, INavigable
    {
        private readonly UserProfile _profile;
        private readonly IMessenger _messenger;
        private readonly INavigator _navigator;
        private readonly IUrlGenerator _urlGenerator;
        private readonly ITrackingService _trackingService;
        private readonly IUserProfileService _userProfileService;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly INotificationServiceProxy _notificationsService;

        public MyProfileViewModel( ITrackingService trackingService, IUserProfileService userProfileService,
            INavigator navigator, IUrlGenerator urlGenerator, INotificationServiceProxy notificationServiceProxy, IMessenger messenger
            , IUserCurrentSettings userCurrentSettings)
        {
            _messenger = messenger;
            _navigator = navigator;
            _urlGenerator = urlGenerator;
            _trackingService = trackingService;
            _userProfileService = userProfileService;
            _userCurrentSettings = userCurrentSettings;
            _notificationsService = notificationServiceProxy;
            // The single profile object that every callback changes and saves.
            _profile = _userProfileService.GetCurrentProfile();
            var myProfileService = Resolver.Resolve<IMyProfileService>();
            ProductFamiliesOfInterest = new List<string>();
            OkButtonCommand = new DelegateCommand(async () =>
            {
                await _navigator.GoBackToTheDashboard(true);
            });

            GoToThePrivatePolicySiteCommand = new DelegateCommand(async () =>
            {
                await GoToThePrivatePolicySite();
            });

            var allIndustries = myProfileService.GetIndustries().ToList();
            // A stored key is kept only if it matches the Item1 key of an offered item, e.g.
            // stored A and X with A and B offered leaves A; a null stored list stays null.
            IndustriesSectionViewModel = new MyProfileSectionViewModel(allIndustries,
                _profile.SelectedIndustryKeys?.Where(selected => allIndustries.FirstOrDefault(keys => keys.Item1 == selected) != null), SaveIndustries);

            var allRelationships = myProfileService.GetRelationships();
            var isDistributor = _userProfileService.GetDistributorKey();
            var _profileSelectedRelationshipKeys = _profile.SelectedRelationshipKeys?.Where(selected => allRelationships.FirstOrDefault(keys => keys.Item1 == selected) != null).ToList();
            // Snapshot of the distributor flag at construction, used as the baseline when deciding
            // whether to report a mode change.
            _wasDistributor = isDistributor;
            // When distributor mode is already on, the relationship section starts with
            // "ChannelDistributor" selected; if the profile has no stored relationships the list
            // stays null and nothing is added.
            if(isDistributor && _profileSelectedRelationshipKeys !=  null && !_profileSelectedRelationshipKeys.Contains("ChannelDistributor"))
                _profileSelectedRelationshipKeys.Add("ChannelDistributor");
            RelationshipSectionViewModel = new MyProfileSectionViewModel(allRelationships, _profileSelectedRelationshipKeys, SaveRelationship);

            var allProductGroups = myProfileService.GetProductGroups().ToList();
            ProductGroupSectionViewModel = new MyProfileSectionViewModel(allProductGroups,
                _profile.SelectedProductGroupKeys?.Where(selected => allProductGroups.FirstOrDefault(keys => keys.Item1 == selected) != null), SaveProductGroups);
            // A profile with no stored filter value shows the checkbox unchecked.
            FilterProductsCheckBoxSelected = _profile.FilterProducts.GetValueOrDefault();
        }

        /// <summary>
        /// A non-null parameter must be a bool; true marks that the screen was reached right after
        /// login.
        /// </summary>
        public Task OnNavigatedTo(object parameter)
        {
            if(parameter != null)
                _navigationAfterLogin = (bool)parameter;
            return Task.FromResult(true);
        }

        public async Task GoToThePrivatePolicySite()
        {
            // The dashboard region decides which privacy policy URL is opened.
            var isChinaDevice = await _userCurrentSettings.IsChinaDashboard();
            var url = _urlGenerator.GetPrivatePolicyUrl(isChinaDevice);
            await _navigator.ShowBrowser(url, true);
        }


        public IEnumerable<string> ProductFamiliesOfInterest { get; set; }
        public DelegateCommand OkButtonCommand { get; set; }
        public DelegateCommand GoToThePrivatePolicySiteCommand { get; set; }

        public readonly MyProfileSectionViewModel IndustriesSectionViewModel;
        public readonly MyProfileSectionViewModel RelationshipSectionViewModel;
        public readonly MyProfileSectionViewModel ProductGroupSectionViewModel;
        private  bool _navigationAfterLogin = false;
        private bool _isDistributor;
        private readonly bool _wasDistributor;
        public bool FilterProductsCheckBoxSelected { get; private set; }

        private async Task SaveIndustries()
        {
            _profile.SelectedIndustryKeys = IndustriesSectionViewModel.SelectedItems;
            var selectedIndustries = string.Join(", ", IndustriesSectionViewModel.SelectedItems.ToArray());
            // Of the three section saves, only this one also sends the selection as a Google
            // Analytics action.
            _trackingService.TrackEvent(EventsToTrack.MyProfileChangeIndustry.GetDescription() + ": " + selectedIndustries);
            GoogleAnalyticsGateway.TrackAction(Actions.SetIndustry, selectedIndustries);
            await SaveProfile();
        }

        private async Task SaveRelationship()
        {
            _profile.SelectedRelationshipKeys = RelationshipSectionViewModel.SelectedItems;
            // The distributor config key follows whether "ChannelDistributor" is among the
            // selected relationships.
            await SetDistributorConfigKeyValue(RelationshipSectionViewModel.SelectedItems.Contains("ChannelDistributor"));
            _trackingService.TrackEvent(EventsToTrack.MyProfileChangeRelationShip.GetDescription() + ": " + string.Join(", ", RelationshipSectionViewModel.SelectedItems.ToArray()));
            await SaveProfile();
        }

        /// <summary>
        /// The flag is stored before anything is tracked. It is compared with the value captured at
        /// construction, not the last value set, so while it differs from the starting state every
        /// call reports the change again, including the call made when the view disappears.
        /// </summary>
        public async Task SetDistributorConfigKeyValue(bool value)
        {
            _isDistributor = value;
            await _userProfileService.SetDistributorConfigKeyValue(value);
            if (_wasDistributor != _isDistributor)
            {
                GoogleAnalyticsGateway.TrackAction(Actions.MyProfileDistributorModeChanged, _isDistributor.ToString());
                _trackingService.TrackEvent(_isDistributor ? EventsToTrack.ChangeToChannelDistributorMode.GetDescription()  : EventsToTrack.ChangeToDefaultMode.GetDescription());
            }
        }

        public async Task SetFilterProductsConfigKeyValue(bool value)
        {
            // The checkbox value goes straight into the profile and is saved at once.
            FilterProductsCheckBoxSelected = value;
            _profile.FilterProducts = FilterProductsCheckBoxSelected;
            await SaveProfile();
        }

        private async Task SaveProductGroups()
        {
            _profile.SelectedProductGroupKeys = ProductGroupSectionViewModel.SelectedItems;
            _trackingService.TrackEvent(EventsToTrack.MyProfileChangeProductGroup.GetDescription() + ": " + string.Join(", ", ProductGroupSectionViewModel.SelectedItems.ToArray()));
            await SaveProfile();
        }

        public override void OnViewDisappearing()
        {
            // The combined summary of relationships and industries is sent only when the screen
            // was opened after login; null lists are reported as empty text.
            if(_navigationAfterLogin)
            {
                var selectedRelationships = _profile?.SelectedRelationshipKeys;
                var selectedIndustries = _profile?.SelectedIndustryKeys;
                GoogleAnalyticsGateway.TrackAction(Actions.MyInformation, $"Relationships: {(selectedRelationships != null ? string.Join(",", selectedRelationships) : string.Empty)} Industries: {(selectedIndustries != null ? string.Join(",", selectedIndustries) : string.Empty)}");
            }

            // The final save runs on a background task that is not awaited, so the dashboard
            // reload message is sent and the base handler runs without waiting for the profile to
            // be stored.
            Task.Run(async () =>
            {
                _profile.SelectedIndustryKeys = IndustriesSectionViewModel.SelectedItems;
                _profile.SelectedRelationshipKeys = RelationshipSectionViewModel.SelectedItems;
                _profile.SelectedProductGroupKeys = ProductGroupSectionViewModel.SelectedItems;
                await SetDistributorConfigKeyValue(RelationshipSectionViewModel.SelectedItems.Contains("ChannelDistributor"));
                await SaveProfile();
            });
            _messenger.Send(MessageKeys.DashboardReload);
            base.OnViewDisappearing();
        }

        /// <summary>
        /// Persists the profile first, then flags the notification service and re-registers, so the
        /// registration update runs after the new profile is stored.
        /// </summary>
        private async Task SaveProfile()
        {
            await _userProfileService.SaveProfile(_profile);
            _notificationsService.MarkAsDirty();
            await _notificationsService.RegisterOrUpdate();
        }
    }
}
