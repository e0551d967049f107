/*
 * Loads partners for a product and turns them into PartnerViewItem objects for the partners
 * screen. Navigation supplies the product id and optionally a preloaded partner list. Without a
 * preloaded list, the current country's list is fetched once location permission is granted, and
 * then cached. Every search, whether by position within a distance, by city or a reset to the full
 * list, goes through LoadPartnerViewItems. That method raises PartnersChanging, awaits the fetch
 * and then raises PartnersChanged by assigning ViewItems. Switching to location mode requests
 * permission; if it is refused, the mode falls back to City and SearchModeChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Location;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Phone;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;

namespace VelbeVik.SubViews.Products.Partners
{
  public class PartnersViewModel : ViewModelBase, INavigable
  {
    public enum DistanceUnit
    {
      Km,
      Miles
    }

    private readonly INavigator _navigator;
    private readonly IPartnerService _partnerService;
    private readonly ILocationService _locationService;
    private readonly IMailManager _mailManager;
    private readonly IPhoneService _phoneService;
    private IEnumerable<PartnerViewItem> _viewItems;
    private PartnerSearchMode _searchMode;
    private IEnumerable<Partner> _allPartners;
    /// <summary>
    /// Kilometres per mile, used to convert a distance entered in miles before querying.
    /// </summary>
    private const double MiToKmFactor = 1.60934;

    public PartnersViewModel(INavigator navigator,
                             IPartnerService partnerService,
                             ILocationService locationService,
                             IRegionInfoService regionInfoService,
                             IUserCurrentSettings userCurrentSettings,
                             IMailManager mailManager,
                             IPhoneService phoneService)
    {
      _navigator = navigator;
      _partnerService = partnerService;
      _locationService = locationService;
      _phoneService = phoneService;
      _mailManager = mailManager;

      SearchByPositionCommand = new DelegateCommand(async () => await SearchByPosition());
      SearchByCityCommand = new DelegateCommand(async () => await SearchByCity());
      ShowPartnersMapCommand = new DelegateCommand(ShowPartnersMapAction);

      // Goes through the setter, but City does not trigger a permission request.
      SearchMode = PartnerSearchMode.City;

      // The unit is chosen once from the culture at construction and cannot change afterwards.
      CurrentDistanceUnit = regionInfoService.IsUnitSystemMetric(userCurrentSettings.CultureInfo) ? DistanceUnit.Km : DistanceUnit.Miles;
    }

    public DelegateCommand SearchByPositionCommand { get; }
    public DelegateCommand SearchByCityCommand { get; }
    public DelegateCommand ShowPartnersMapCommand { get; }

    public string SearchedCity { get; set; }
    public double SearchDistanceInUnit { get; set; }

    public const double MinSearchDistanceNominal = 0.0;
    public const double DefaultSearchDistanceNominal = 20.0;
    public const double MaxSearchDistanceNominal = 1000.0;

    public DistanceUnit CurrentDistanceUnit { get; }

    public PartnerSearchMode SearchMode
    {
      get => _searchMode;
      set
      {
        _searchMode = value;
        // Only a switch to Location requests permission. RequestLocation is async void, so the
        // setter returns before the user answers, and SearchMode reads Location until a refusal
        // resets it.
        if (_searchMode == PartnerSearchMode.Location)
        {
          RequestLocation();
        }
      }
    }

    public IEnumerable<PartnerViewItem> ViewItems
    {
      get => _viewItems;
      private set
      {
        _viewItems = value;
        // Every assignment raises PartnersChanged, even when the new list is empty.
        WeakEventManager.InvokeHandlers(nameof(PartnersChanged), this);
      }
    }

    /// <summary>
    /// False when ViewItems is null or empty.
    /// </summary>
    public bool HasItems => ViewItems?.Any() ?? false;

    public event EventHandler PartnersChanging
    {
      add => WeakEventManager.WeakSubscribe(value);
      remove => WeakEventManager.Unsubscribe(value.Target);
    }

    public event EventHandler PartnersChanged
    {
      add => WeakEventManager.WeakSubscribe(value);
      remove => WeakEventManager.Unsubscribe(value.Target);
    }

    public event EventHandler<PartnerSearchMode> SearchModeChanged
    {
      add => WeakEventManager.WeakSubscribe(value);
      remove => WeakEventManager.Unsubscribe(value.Target);
    }

    private string ProductCid { get; set; }
    private bool IsProductCidKnown => ProductCid != null;

    /// <summary>
    /// A distance entered in miles is converted, so 20 miles becomes 1.60934 × 20 = 32.1868 km.
    /// </summary>
    private double DistanceKm => CurrentDistanceUnit == DistanceUnit.Km ? SearchDistanceInUnit : MiToKmFactor * SearchDistanceInUnit;

    public async Task OnNavigatedTo(object parameter)
    {
      if (parameter is PartnersNavigationParameter nav)
      {
        ProductCid = nav.ProductCid;
        _allPartners = nav.Partners;
        // When a preloaded list was passed, GetAllPartners returns it at once without any fetch.
        await LoadPartnerViewItems(GetAllPartners());
      }
    }

    /// <summary>
    /// Returns the cached list when there is one. Otherwise it fetches the country list only when
    /// permission is granted and the product id is known, and uses an empty list otherwise. That
    /// empty list is cached too, so later calls do not retry. If the fetch throws, _allPartners
    /// stays null and null is returned, which LoadPartnerViewItems turns into an empty list.
    /// </summary>
    private async Task<IEnumerable<Partner>> GetAllPartners()
    {
      if (_allPartners != null)
      {
        return _allPartners;
      }
      try
      {
        _allPartners = await _locationService.RequestPermissionsIfNeeded() && IsProductCidKnown
                         ? await _partnerService.GetPartnersByCurrentCountryAsync(ProductCid)
                         : Enumerable.Empty<Partner>();
      }
      catch (Exception)
      {
      }
      return _allPartners;
    }

    public async Task ClearPartners()
    {
      await LoadPartnerViewItems(GetAllPartners());
    }

    private async Task SearchByPosition()
    {
      // Without a product id the position search returns before PartnersChanging is raised, so the
      // view sees no load at all.
      if (!IsProductCidKnown)
      {
        return;
      }

      if (!await _locationService.RequestPermissionsIfNeeded())
      {
        await PopupManager.DisplayAlert("LocationUnavailable_Title".Localize(), "LocationUnavailable".Localize(), "Error_Ok".Localize());
        return;
      }

      await LoadPartnerViewItems(_partnerService.GetPartnersByCurrentLocationAsync(ProductCid, DistanceKm));
    }

    private async Task SearchByCity()
    {
      // An empty or null city falls back to the full partner list.
      if (String.IsNullOrEmpty(SearchedCity))
      {
        await LoadPartnerViewItems(GetAllPartners());
      }
      else
      {
        // Unlike the position search, this path does not check whether the product id is known.
        await LoadPartnerViewItems(_partnerService.GetPartnersByCityAsync(ProductCid, SearchedCity));
      }
    }

    /// <summary>
    /// Takes a task the caller has already started, so every search kind shares one path. Any
    /// exception from the task yields an empty list, so a failed fetch still ends with an empty
    /// ViewItems and a PartnersChanged event.
    /// </summary>
    private async Task LoadPartnerViewItems(Task<IEnumerable<Partner>> getPartnersTask)
    {
      WeakEventManager.InvokeHandlers(nameof(PartnersChanging), this);

      IEnumerable<Partner> partners;

      try
      {
        partners = await getPartnersTask;
      }
      catch (Exception)
      {
        partners = Enumerable.Empty<Partner>();
      }

      // ToList builds all items at once. Each item gets the shared map command plus its own call
      // and email commands, which capture that partner's phone and email.
      var items = partners?.Select(x => new PartnerViewItem(x, _navigator)
                                        {
                                          Icon = SvgImageProvider.ContactInfoImage,
                                          ShowMapCommand = ShowPartnersMapCommand,
                                          CallDelegateCommand = new DelegateCommand(() => CallAction(x.Phone)),
                                          SendEmailDelegateCommand = new DelegateCommand(() => SendEmailAction(x.Email)),
                                        }).ToList();
      // A null partner sequence becomes an empty read-only collection.
      ViewItems = new ReadOnlyCollection<PartnerViewItem>(items ?? new List<PartnerViewItem>());
    }

    private async void RequestLocation()
    {
      // On refusal, an alert is shown and the backing field is set to City directly. Listeners are
      // then told the new mode, and PartnersView uses that to update its header.
      if (!await _locationService.RequestPermissionsIfNeeded())
      {
        await PopupManager.DisplayAlert("LocationUnavailable_Title".Localize(), "LocationUnavailable".Localize(), "Error_Ok".Localize());
        _searchMode = PartnerSearchMode.City;
        WeakEventManager.InvokeHandlers(nameof(SearchModeChanged), this, SearchMode);
      }
    }

    private async void SendEmailAction(string email)
    {
      // Opens a mail draft addressed to the partner, with a fixed subject and no other fields
      // filled.
      await _mailManager.ComposeMail(new[] { email }, null, "VelbeVik Request", null, null);
    }

    private void CallAction(string phone)
    {
      // The number is passed through PhoneHelper before dialing rather than used as stored.
      string sanString = PhoneHelper.SanitizeNumber(phone);
      _phoneService.DialNumber(sanString);
    }

    private static void ShowPartnersMapAction()
    {
    }
  }
}
