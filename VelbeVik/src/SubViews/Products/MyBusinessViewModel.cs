/*
 * Provides the view model for the business screen. It fills the navigation element's sub-items for
 * the user's country, language and login state, and turns a selected item into navigation. On each
 * OnNavigatedTo call it first removes the extra entries it inserted on the previous visit, which
 * it tracks per element in a static weak table. For country FR it then replaces all sub-items with
 * six fixed French links. Finally it inserts up to three special entries at the top.
 * ShowBusinessAction sends the special keys to tracking and in-app views, and opens every other
 * item's ContentLink in a browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.Buttons;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Tracking;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;

namespace VelbeVik.SubViews.Products
{
    public class MyBusinessViewModel : ViewModelBase, INavigable, IBackable
    {
        public MyBusinessViewModel(
            INavigator navigator,
            IUserCurrentSettings userCurrentSettings,
            ITrackingService trackingService, 
            IAuthenticationManager authenticationManager)
        {
            _navigator = navigator;
            _userCurrentSettings = userCurrentSettings;
            _trackingService = trackingService;
            _authenticationManager = authenticationManager;
            // The command wraps ShowBusinessAction. The view forwards the tapped
            // MyBusinessButtonStackItem to it.
            ShowBusinessCommand = new DelegateCommand<MyBusinessButtonStackItem>(ShowBusinessAction);
        }

        public DelegateCommand ShowBusinessCommand { get; }

        /// <summary>
        /// The handler is async void, so the command's caller does not await the navigation. The
        /// branches are chosen by exact, case-sensitive comparison of the content item's key.
        /// </summary>
        private async void ShowBusinessAction(MyBusinessButtonStackItem item)
        {
            if (item?.ContentItem?.Key == "boundingAndPackaging")
            {
                _trackingService.TrackEvent(EventsToTrack.BuildingAndPackingClicked.GetDescription());
                await _navigator.ShowBrowser(item.ContentLink);
            }
                
            else if (item?.ContentItem?.Key == "ourBusiness" || item?.ContentItem?.Key == "lorviRio")
            {
                _trackingService.TrackEvent(EventsToTrack.AbilityServicesClicked.GetDescription());
                GoogleAnalyticsGateway.TrackScreen("ability");
                await _navigator.ShowRootView(NavigationTypeKey.OurBusinessViews, item.ContentItem.Type);
            }
            else
                await _navigator.ShowBrowser(item?.ContentLink);
        }

        public virtual NavigationElement Element
        {
            get => _element;
            set => Set(ref _element, value);
        }
        
        private NavigationElement _element;

        private readonly INavigator _navigator;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly ITrackingService _trackingService;
        private readonly IAuthenticationManager _authenticationManager;
        /// <summary>
        /// These arrays are checked with Enumerable.Contains, an exact string match. The first and
        /// the last hold values compared with the Country setting. The two middle arrays hold
        /// values compared with the Language setting, even though one of them is named after
        /// countries.
        /// </summary>
        private readonly string[] _countriesWithOurBusinessEnabledCountryCodes = { "US", "GP", "AE" };
        private readonly string[] _countriesWithOurBusinessEnabledLanguageCodes = { "de", "dech", "ar" };
        private readonly string[] _countriesWithLorviRioEnabled = { "engp", "zh", "de", "dech", "ptbr", "ar" };
        private readonly string[] _countriesWithBuildingAndPackingEnabled = { "GP" };
        /// <summary>
        /// Keyed by the NavigationElement instance and shared by all view models, the table
        /// remembers which entries were inserted into that element's SubItems. Being weak, it does
        /// not keep an element alive.
        /// </summary>
        private static readonly ConditionalWeakTable<NavigationElement, List<NavigationElement>> _insertedEntries =
            new ConditionalWeakTable<NavigationElement, List<NavigationElement>>();

        public Task OnNavigatedTo(object parameter)
        {
            _trackingService.TrackEvent(EventsToTrack.OurBusinessSectionViewed.GetDescription());

            Element = parameter as NavigationElement;

            // On the first visit to an element, GetOrCreateValue creates an empty list. If there
            // is no element or it has no SubItems, nothing is tracked or cleaned up.
            var inserted = Element?.SubItems != null ? _insertedEntries.GetOrCreateValue(Element) : null;
            if (inserted != null)
            {
                // Removing the previously inserted entries keeps repeated navigation to the same
                // element from stacking duplicates at the top.
                foreach (var entry in inserted)
                    Element.SubItems.Remove(entry);
                inserted.Clear();
            }

            // For FR, the existing sub-items are discarded and replaced with six fixed entries
            // whose links open in the browser. These entries are not tracked, because the Clear on
            // the next visit removes them.
            if (_userCurrentSettings.Country == "FR")
            {
                Element?.SubItems?.Clear();


                Element?.SubItems?.Add(new NavigationElement(
                    new VelbeVik.Services.ContentItem.ContentItem
                    {
                        Key = "J2DBNSYS",
                        Type = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.File,
                        Title = "Intégrateur système et sous-traitant"
                    }
                    )
                { ContentLink = "https://new.vendor.example/low-voltage/fr/business/integrateurs-de-systeme" });
                Element?.SubItems?.Add(new NavigationElement(
                    new VelbeVik.Services.ContentItem.ContentItem
                    {
                        Key = "J2DBCON",
                        Type = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.File,
                        Title = "Consultant, EPC"
                    }
                    )
                { ContentLink = "http://new.vendor.example/low-voltage/fr/business/consultants-et-epc" });
                Element?.SubItems?.Add(new NavigationElement(
                    new VelbeVik.Services.ContentItem.ContentItem
                    {
                        Key = "J2DBINST",
                        Type = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.File,
                        Title = "Installateur"
                    }
                    )
                { ContentLink = "http://new.vendor.example/low-voltage/fr/business/installateurs" });
                Element?.SubItems?.Add(new NavigationElement(new VelbeVik.Services.ContentItem.ContentItem
                {
                    Key = "J2DBNDIS",
                    Type = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.File,
                    Title = "Distributeurs, grossistes, détaillant"
                })
                { ContentLink = "http://new.vendor.example/low-voltage/fr/business/distributeurs-et-grossistes" });
                Element?.SubItems?.Add(new NavigationElement(
                    new VelbeVik.Services.ContentItem.ContentItem
                    {
                        Key = "J2DBNPAN",
                        Type = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.File,
                        Title = "Tableautier"
                    }
                    )
                { ContentLink = "http://new.vendor.example/low-voltage/fr/business/tableautiers" });
                Element?.SubItems?.Add(new NavigationElement(
                    new VelbeVik.Services.ContentItem.ContentItem
                    {
                        Key = "J2DBNOEM",
                        Type = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.File,
                        Title = "OEM"
                    }
                    )
                { ContentLink = "https://new.vendor.example/low-voltage/fr/business/equipementiers" });
            }
            
            // The count is taken after the FR block, so only the index-0 inserts below are
            // tracked. For example, with 6 items and all three extras added, the count goes to 9
            // and indices 0 to 2 are recorded.
            var countBefore = Element?.SubItems?.Count ?? 0;

            // Internal users in a country on the building-and-packing list get this entry. No
            // other case adds it.
            if (_countriesWithBuildingAndPackingEnabled.Contains(_userCurrentSettings.Country) && _authenticationManager.IsInternalUserLoggedIn)
            {
                // Each extra entry goes in at index 0, so the last one inserted shows first. The
                // resulting order is ourBusiness, then lorviRio, then bundling, then the regular
                // items.
                Element?.SubItems?.Insert(0, new NavigationElement(
                    new VelbeVik.Services.ContentItem.ContentItem
                    {
                        Key = "boundingAndPackaging",
                        Type = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.File,
                        Title = VelbeVik.Services.Language.LanguageExtensions.Localize("OurBusiness_BundlingAndPacking")
                    }
                    )
                { ContentLink = "https://go.intranet.example/bundling-and-packaging" });
            }

            if (_countriesWithLorviRioEnabled.Contains(_userCurrentSettings.Language))
            {
                Element?.SubItems?.Insert(0, new NavigationElement(
                    new VelbeVik.Services.ContentItem.ContentItem
                    {
                        Key = "lorviRio",
                        Type = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.Menu,
                        Title = VelbeVik.Services.Language.LanguageExtensions.Localize("LorviRio_GridTitle")
                    }
                ));
            }

            // The ourBusiness entry appears when either the country list or the language list
            // matches. It is inserted last, so it ends up first.
            if (_countriesWithOurBusinessEnabledCountryCodes.Contains(_userCurrentSettings.Country) ||
                _countriesWithOurBusinessEnabledLanguageCodes.Contains(_userCurrentSettings.Language))
            {
                Element?.SubItems?.Insert(0, new NavigationElement(
                    new VelbeVik.Services.ContentItem.ContentItem
                    {
                        Key = "ourBusiness",
                        Type = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.PdfCatalog,
                        Title = VelbeVik.Services.Language.LanguageExtensions.Localize("OurBusiness_GridTitle")
                    }
                ));
            }
            
            // The loop relies on every extra being inserted at index 0, so the new entries occupy
            // the first Count minus countBefore positions.
            if (inserted != null)
                for (var i = 0; i < Element.SubItems.Count - countBefore; i++)
                    inserted.Add(Element.SubItems[i]);

            GoogleAnalyticsGateway.TrackScreen("Our Business section", "");
            return Task.FromResult(true);
        }

        public Task OnBackAsync()
        {
            // Going back only asks the view to restore its scroll position and then completes
            // right away.
            RaiseUpdateScrollPosition();
            return Task.FromResult(true);
        }
    }

}
