/*
 * Lets a staff user choose a business area and narrows the countries and languages that the
 * inherited selector offers to match it. The default area offers every country that has a language
 * mapping, and any other area offers only the global country entry. Proceeding resolves the
 * country and language, writes them into the user settings with the chosen area, saves, refreshes
 * the server base URL and translation cache, and then runs the inherited start-update action.
 * Going back logs the user out first. Area changes are raised through a weak-subscription event.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Navigator;
using VelbeVik.Services.BusinessStream;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Share;
using VelbeVik.Services.Update;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Services.WhatsNew;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services;
using VelbeVik.Services.Interfaces;
using Xamarin.Essentials;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.SubViews.InitialLoad.ViewModels
{
    /// <summary>
    /// Business area picker for staff users. It limits the countries and languages offered by
    /// business area, saves the choice, and starts the content download.
    /// </summary>
    public class BusinessStreamSelectorPageViewModel : LanguageAndCountryDownloadSelectorPageViewModel
    {
        /// <summary>
        /// Built once per instance when the field initialises, so both labels are localised in the
        /// language active at that moment.
        /// </summary>
        private readonly Dictionary<BusinessStream, string> _businessStreamsTexts = CreateBusinessStreamTranslations();

        private readonly IAuthenticationManager _authenticationManager;
        private readonly IBusinessStreamService _businessStreamService;
        /// <summary>
        /// InitBusinessStream writes this backing field directly, so loading the starting value
        /// raises no change event.
        /// </summary>
        private BusinessStream _currentBusinessStream;

        public BusinessStreamSelectorPageViewModel(IBusinessStreamService businessStreamService, 
            IAuthenticationManager authenticationManager, ILoginFacade loginFacade, INavigator navigator, 
            IUrlGenerator urlGenerator, IUpdateService updateService, INetworkManager networkManager, 
            IWhatsNewService whatsNewService, IUserCurrentSettings userCurrentSettings, 
            ICountryLanguageService countryLanguageService, ILanguageTranslationsService languageTranslationsService, 
            IExternalAppOpener externalAppOpener, IHttpClientFactory httpClientFactory, ISimpleLogger simpleLogger) : base(navigator,
            urlGenerator, updateService, networkManager, whatsNewService, userCurrentSettings, 
            countryLanguageService, languageTranslationsService, externalAppOpener, httpClientFactory, simpleLogger)
        {
            _businessStreamService = businessStreamService;
            _authenticationManager = authenticationManager;
            // Whether Proceed is enabled comes from the inherited CanExecute.
            ProceedCommand = new DelegateCommand(async () => await ProceedAction(), CanExecute);
            // The logout is awaited before navigating back, so the previous page is only reached
            // once the session has ended.
            NavigateBackCommand = new DelegateCommand(async () =>
            {
                await loginFacade.LogoutAsync();
                await Navigator.NavigateBack();
            });

            InitBusinessStream();
        }
        
        /// <summary>
        /// The picker is offered only to internal users; other users keep the area loaded at
        /// construction.
        /// </summary>
        public bool CanShowBusinessStreamPicker => _authenticationManager.IsInternalUserLoggedIn;

        /// <summary>
        /// Maps between the picker's integer position and the enum through the GetIndex and GetEnum
        /// helpers. Setting it goes through the private setter, so the change event still fires.
        /// </summary>
        public int CurrentBusinessStreamIndex
        {
            get => CurrentBusinessStream.GetIndex();
            set => CurrentBusinessStream = value.GetEnum<BusinessStream>();
        }

        public IEnumerable<string> AvailableBusinessStreamsTexts => _businessStreamsTexts.Values;

        public BusinessStream CurrentBusinessStream
        {
            get => _currentBusinessStream;
            private set
            {
                var oldValue = _currentBusinessStream;
                _currentBusinessStream = value;
                // The event fires only on a real change, so picking the same area again raises
                // nothing.
                if (oldValue != _currentBusinessStream)
                {
                    WeakEventManager.InvokeHandlers(nameof(CurrentBusinessStreamChanged), this, _currentBusinessStream);
                }
            }
        }

        private bool IsDefaultBusinessStream => CurrentBusinessStream == _businessStreamService.DefaultBusinessStream;
        private bool IsIndustryAutomation => CurrentBusinessStream == BusinessStream.IndustryAutomation;
        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// Recomputed on each read from the current area. For example, picking IndustryAutomation
        /// when it is not the default leaves only the global country.
        /// </summary>
        public IEnumerable<CountryItem> AvailableCountries =>
            IsDefaultBusinessStream ?
                AllCountries.Where(c => CountryLanguageMapping.ContainsKey(c.CountryCode)) :
                AllCountries.Where(x => x.Id == CountryLanguageService.GlobalCountryCode);

        /// <summary>
        /// Yields null while AllLanguages is null. The mapping lookup runs for each language during
        /// enumeration, so the current country code must be a mapping key.
        /// </summary>
        public IEnumerable<LanguageItem> AvailableLanguages =>
            AllLanguages?
            .Where(al => CountryLanguageMapping[GetCurrentCountryCode()].Contains(al.LangCode));

        /// <summary>
        /// Before any selection the detected code is used. After selection, IndustryAutomation
        /// always resolves to the global code, whatever CurrentCountryCode holds.
        /// </summary>
        public string GetCurrentCountryCode()
        {
            if (!IsCountryLanguageSelected)
            {
                return DetectedCountryCode;
            }

            return IsIndustryAutomation ? 
                CountryLanguageService.GlobalCountryCode: 
                CurrentCountryCode;
        }

        public string GetCurrentLanguageCode()
        {
            if (!IsCountryLanguageSelected)
            {
                return DetectedLanguageCode;
            }

            // Outside IndustryAutomation, the language is read back from the settings, so the
            // assignment in ProceedAction keeps the user's language unchanged.
            return IsIndustryAutomation ? 
                CountryLanguageService.GlobalLanguageCode : 
                UserCurrentSettings?.Language;
        }

        /// <summary>
        /// The order matters here: settings are saved before the server URL is updated and the
        /// translations are reloaded from them. The download then starts as the start command's.
        /// </summary>
        private async Task ProceedAction()
        {
            // The country is assigned first, but GetCurrentLanguageCode does not read it, so
            // swapping these two lines gives the same values.
            UserCurrentSettings.Country = GetCurrentCountryCode();
            UserCurrentSettings.Language = GetCurrentLanguageCode();
            UserCurrentSettings.BusinessStream = CurrentBusinessStream;

            await UserCurrentSettings.SaveAsync();
            UrlGenerator.UpdateBaseServerFromSettings();
            await LanguageTranslationsService.ReloadCache();
            await StartUpdateAction();
        }

        public event EventHandler<BusinessStream> CurrentBusinessStreamChanged
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(CurrentBusinessStreamChanged));
            // Removal passes the handler's target object instead of the delegate itself.
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(CurrentBusinessStreamChanged));
        }

        private void InitBusinessStream()
        {
            _currentBusinessStream = _businessStreamService.CurrentBusinessStream;
        }

        /// <summary>
        /// The two keys here are the only areas the picker lists.
        /// </summary>
        private static Dictionary<BusinessStream, string> CreateBusinessStreamTranslations()
        {
            return new Dictionary<BusinessStream, string>
            {
                {BusinessStream.ElectrificationProducts, "BusinessStream_ElectrificationProducts".Localize()},
                {BusinessStream.IndustryAutomation, "BusinessStream_IndustryAutomation".Localize()}
            };
        }
    }
}
