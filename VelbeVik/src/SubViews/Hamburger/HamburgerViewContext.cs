/*
 * Builds the hamburger menu as an ordered list of sections. One layout is used when the current
 * business stream is the default and another otherwise, and entries are shown or dropped by login
 * state, country and language settings, the What's New service and the ad hoc event service. The
 * constructor and Refresh both block until Sections is rebuilt, and Refresh then raises
 * SectionsChanged. Menu commands navigate through the navigator and pass the resulting task to
 * OnCommandExecuted subscribers. Messenger messages trigger rebuilds, and update-status changes
 * re-evaluate the shared UpdateContentCommand on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Navigator;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.BusinessStream;
using VelbeVik.Services.Download.AsyncManager;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.WhatsNew;
using VelbeVik.Utilities.Image;
using VelbeVik.VmServices.News;
using Autofac;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using IUpdateCheckerService = VelbeVik.Services.Update.IUpdateCheckerService;
using IUpdateService = VelbeVik.Services.Update.IUpdateService;
using IWhatsNewService = VelbeVik.Services.WhatsNew.IWhatsNewService;


namespace VelbeVik.SubViews.Hamburger
{
    public class HamburgerViewContext : ViewModelBase, IHamburgerContext
    {
        private readonly INavigator _navigator;
        private readonly INewsService _newsService;
        private readonly IUpdateService _updateService;
        private readonly IAhEventService _ahEventService;
        private readonly IWhatsNewService _whatsNewService;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IUpdateCheckerService _updateCheckerService;
        private readonly IBusinessStreamService _businessStreamService;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly ICountryLanguageService _countryLanguageService;
        private readonly IWaitableDocumentDownloadManager _waitableDocumentDownloadManager;
        private readonly Func<bool> _isAutomaticUpdateEnabled;
        public HamburgerViewContext(INavigator navigator, IWhatsNewService whatsNewService, IUpdateService updateService, IUpdateCheckerService updateCheckerService,
            ICountryLanguageService countryLanguageService, IBusinessStreamService businessStreamService, IMessenger messenger, INewsService newsService, IWaitableDocumentDownloadManager waitableDocumentDownloadManager, IAhEventService ahEventService, IAuthenticationManager authenticationManager, IUserCurrentSettings userCurrentSettings, IUserProfileService userProfileService)
        {
            _navigator = navigator;
            _newsService = newsService;
            _updateService = updateService;
            _ahEventService = ahEventService;
            _whatsNewService = whatsNewService;
            _userCurrentSettings = userCurrentSettings;
            _updateCheckerService = updateCheckerService;
            _businessStreamService = businessStreamService;
            _authenticationManager = authenticationManager;
            _countryLanguageService = countryLanguageService;
            _waitableDocumentDownloadManager = waitableDocumentDownloadManager;

            // This subscription is made before UpdateContentCommand is assigned further down, so
            // the null-conditional covers an availability change that arrives in between.
            // ChangeCanExecute is sent to the main thread because the notification may come from
            // any thread.
            _updateCheckerService.UpdateAvailablePropertyChanged += (sender, isUpdateAvailable) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateContentCommand?.ChangeCanExecute();
                });
            };

            // The lambda keeps userProfileService without a field and reads the setting again on
            // every call. A change to the automatic update type therefore applies at the next
            // CanExecute or marker check, with no rebuild needed.
            _isAutomaticUpdateEnabled = () => userProfileService.GetAutomaticUpdateType() != Services.ClientSettings.AutomaticUpdateType.Disabled;
            // This must be assigned before CreateMenuItems runs, because both layouts put this
            // same instance into their update entry. If it were created later, that entry would
            // hold a null command.
            UpdateContentCommand = new DelegateCommand(ShowContentAvailableView, CanOpenContentAvailableView);
            // The access-key and What's New messages rebuild on the thread that publishes them.
            // The favorite-PDF message is marshalled to the main thread first.
            messenger.Subscribe(this, MessageKeys.RefreshAccessKey, (m) => { Refresh(); });
            messenger.Subscribe(this, MessageKeys.WhatsNewRead, (m) => { Refresh(); });
            messenger.Subscribe(this, MessageKeys.FavoritePdfAddedToBriefingCenter, (m) => { Device.BeginInvokeOnMainThread(Refresh); });
            // Initialization only re-evaluates whether the update entry is enabled; the sections
            // are not rebuilt.
            messenger.Subscribe(this, MessageKeys.ApplicationInitialized, x => Device.BeginInvokeOnMainThread(() => UpdateContentCommand.ChangeCanExecute()));

            // Waits for the build so Sections is filled when the constructor returns. Running it
            // on the thread pool means awaits inside have no captured UI context that would need
            // the blocked caller's thread to resume. Any exception from the build surfaces here
            // wrapped in an AggregateException.
            Task.Run(CreateMenuItems).Wait();
        }

        public DelegateCommand UpdateContentCommand { get; protected set; }

        /// <summary>
        /// Subscribers receive the navigation task started by a menu entry. It is null when Home is
        /// tapped while the navigator is already at the root.
        /// </summary>
        public event EventHandler<Task> OnCommandExecuted
        {
            add => WeakEventManager.WeakSubscribe(value);
            remove => WeakEventManager.Unsubscribe(value.Target);
        }

        public event EventHandler SectionsChanged
        {
            add => WeakEventManager.WeakSubscribe(value);
            remove => WeakEventManager.Unsubscribe(value.Target);
        }

        /// <summary>
        /// Each build replaces this with a new sequence rather than changing the old one, so views
        /// should read it again after SectionsChanged.
        /// </summary>
        public IEnumerable<MenuSection> Sections { get; private set; }

        /// <summary>
        /// Rebuilds synchronously and only then notifies, so handlers always see the new sections.
        /// SectionsChanged is raised on the thread that called Refresh, which for two of the
        /// subscribed messages is not forced to be the main thread.
        /// </summary>
        private void Refresh()
        {
            Task.Run(CreateMenuItems).Wait();
            WeakEventManager.InvokeHandlers(nameof(SectionsChanged), this);
        }

        /// <summary>
        /// Only the standard layout is awaited, since it may ask the ad hoc event service for an
        /// event intro; the other layout is built synchronously.
        /// </summary>
        private async Task CreateMenuItems()
        {
            var menuSections = _businessStreamService.IsCurrentBusinessDefault
                ? await GetStandardHamburgerMenuItems()
                : GetIndustryAutomationHamburgerMenuItems();
            Sections = menuSections;
        }

        /// <summary>
        /// Most menu commands cast their CommandParameter to NavigationTypeKey before calling this,
        /// so those items must set that parameter. A missing one makes the cast throw.
        /// </summary>
        private async Task GoToAsync(NavigationTypeKey pageName, object navigationParameter = null)
        {
            await _navigator.ShowRootView(pageName, navigationParameter);
        }

        private void RaiseCommandExecuted(Task args) => WeakEventManager.InvokeHandlers(nameof(OnCommandExecuted), this, args);

        /// <summary>
        /// With automatic updates on, the update entry stays enabled even when no new content
        /// exists. Otherwise it needs new content and no update in progress. For example, with
        /// automatic updates disabled and status NewContentAvailable, the result is true while no
        /// update runs and false during one.
        /// </summary>
        private bool CanOpenContentAvailableView() => _isAutomaticUpdateEnabled() || CanUpdateContent();

        private bool CanUpdateContent() => !_updateService.IsDuringUpdate && _updateCheckerService.UpdateStatus == Services.Update.Model.ContentStatus.NewContentAvailable;

        /// <summary>
        /// The condition is checked again at execution time because update state may have changed
        /// since the entry's enabled state was last evaluated.
        /// </summary>
        private void ShowContentAvailableView()
        {
            if (!CanOpenContentAvailableView())
                return;

            var contentAvailableData = _updateService.ContentAvailableData;

            // The content data is read just before navigating, so the view gets whatever the
            // update service holds at tap time.
            RaiseCommandExecuted(_navigator.ShowRootView(NavigationTypeKey.GoToUpdateContentAvailable, contentAvailableData));
        }

        /// <summary>
        /// Section order: top items; industry with an optional service entry; My Selection; events
        /// and tools; update; then settings, downloads, documents and contact. Unlike the standard
        /// layout, it has no product, business, webinar, notifications, barcode, search or ad hoc
        /// event entries.
        /// </summary>
        private IEnumerable<MenuSection> GetIndustryAutomationHamburgerMenuItems()
        {
            List<MenuListItem> items = new List<MenuListItem>()
            {
                new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToMyIndustry,
                    Text = "Dashboard_MyIndustry_Title_IA".Localize(),
                    Icon = SvgImageProvider.MyIndustry32ButtonIconSource
                },
            };

            //Service Hamburger Item
            if (!_countryLanguageService.HideServiceTab(_userCurrentSettings.Country, _userCurrentSettings.Language))
            {
                items.Add(new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToServiceDashboard,
                    Text = "Dashboard_MyServices_Title_IA".Localize(),
                    Icon = SvgImageProvider.IAServices32ButtonIconSource
                });
            }

            // This section is filled conditionally: the events entry can be missing, and Tools is
            // always last here.
            var eventsAndToolsSection = new MenuSection { MenuItems = new List<MenuListItem>() };
            //Events Hamburger Item
            if (!_countryLanguageService.HideEventsTab(_userCurrentSettings.Country, _userCurrentSettings.Language))
            {
                eventsAndToolsSection.MenuItems.Add(new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToNews,
                    Text = "Dashboard_Events_Title",
                    Icon = SvgImageProvider.Events24ButtonIconSource
                });
            }
            eventsAndToolsSection.MenuItems.Add(new MenuListItem
            {
                Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                CommandParameter = NavigationTypeKey.GoToMyTools,
                Text = "Dashboard_Tools_Title_IA",
                Icon = SvgImageProvider.Tools24ButtonIconSource
            });



            return new[]
            {
                new MenuSection
                {
                    MenuItems = GetTopHamburgerSection(!_whatsNewService.IsHidden())
                },
                new MenuSection
                {
                    MenuItems = items
                },
                new MenuSection
                {
                    MenuItems = new MenuListItem[] { new MenuListItem
                    {
                        Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                        CommandParameter = NavigationTypeKey.GoToMySelection,
                        Text = "Main_MySelectionButton_Title_IA",
                        Icon = SvgImageProvider.MySelectionIconSource
                    } }
                },
                eventsAndToolsSection,
                new MenuSection
                {
                    MenuItems = new MenuListItem[] { new MenuListItem
                    {
                        // Uses the shared command, so the entry's enabled state follows
                        // CanOpenContentAvailableView. The marker needs content that can be
                        // applied by hand and automatic updates off. With automatic updates on,
                        // the entry is enabled but never marked.
                        Command = UpdateContentCommand,
                        Text = "Main_UpdateButton_Title",
                        Icon = SvgImageProvider.UpdateAvailableDarkImageSource,
                        DisabledIcon = SvgImageProvider.DisabledUpdateAvailableDarkImageSource,
                        IsNewContentAvailable = new Func<bool>(() => CanUpdateContent() && !_isAutomaticUpdateEnabled())
                    } }
                },
                new MenuSection
                {
                    MenuItems = new MenuListItem[] { new MenuListItem
                    {
                        // The downloads entry uses the new-content marker to show that a download
                        // is running. The documents entry passes an empty string as its navigation
                        // argument instead of none.
                        Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                        CommandParameter = NavigationTypeKey.GoToSettings,
                        Text = "Dashboard_Settings_Title",
                        Icon = SvgImageProvider.Settings24ButtonIconSource
                    }, new MenuListItem
                    {
                        Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                        CommandParameter = NavigationTypeKey.GoToDocumentDownloadManager,
                        Text = "Settings_DocumentManager_Title",
                        Icon = SvgImageProvider.DownloadForTopBarIconSource,
                        IsNewContentAvailable =() => _waitableDocumentDownloadManager.IsAnyDownloadRunning
                    }, new MenuListItem
                    {
                        Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param, string.Empty))),
                        CommandParameter = NavigationTypeKey.GoToDocumentCategories,
                        Text = "Documents_Browser_Title_IA",
                        Icon = SvgImageProvider.DocumentationSectionIconSource
                    }, new MenuListItem
                    {
                        Command = new DelegateCommand(() => RaiseCommandExecuted(_navigator.ShowRootView(NavigationTypeKey.GoToContactInfo))),
                        Text = "Main_ContactInfoButton_Title",
                        Icon = SvgImageProvider.ContactInfoImage
                    } }
                }
            };
        }

        /// <summary>
        /// Section order: top items; product, industry, business and webinar shortcuts plus an
        /// optional service entry and an ad hoc event entry; My Selection; events, notifications
        /// and tools; barcode scanner; update; then settings, downloads, documents, search and
        /// contact.
        /// </summary>
        private async Task<IEnumerable<MenuSection>> GetStandardHamburgerMenuItems()
        {
            var eventsAndToolsSection = new MenuSection { MenuItems = new List<MenuListItem>() };
            // Events are dropped for country and language pairs the service hides. When shown, the
            // entry is marked while IsNewEventAvailable is true.
            if (!_countryLanguageService.HideEventsTab(_userCurrentSettings.Country, _userCurrentSettings.Language))
            {
                eventsAndToolsSection.MenuItems.Add(new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToNews,
                    Text = "Dashboard_Events_Title",
                    Icon = SvgImageProvider.Events24ButtonIconSource,
                    IsNewContentAvailable = () => _userCurrentSettings.IsNewEventAvailable
                });
            }
            // Notifications are always present and marked while the news service reports unread
            // notifications.
            eventsAndToolsSection.MenuItems.Add(new MenuListItem
            {
                Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                CommandParameter = NavigationTypeKey.GoToLibrary,
                Text = "Dashboard_Notifications_Title".Localize(),
                Icon = SvgImageProvider.NewsNotifications24IconSource,
                IsNewContentAvailable = () => _newsService.IsNewNewsNotificationsAvailable
            });
            eventsAndToolsSection.MenuItems.Add(new MenuListItem
            {
                Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                CommandParameter = NavigationTypeKey.GoToMyTools,
                Text = "MyTools_Title",
                Icon = SvgImageProvider.Tools24ButtonIconSource
            });
            var topHamburgerSection = new MenuSection { MenuItems = GetTopHamburgerSection(!_whatsNewService.IsHidden()) };
            // The fixed list goes through two helpers in turn, with service added first and the
            // event entry second. When both appear, the order is the four shortcuts, Services,
            // then the event.
            var servicesSection = await CreateMenuSectionWithAdHocEvent(CreateMenuSectionWithServicesShortcut(new List<MenuListItem>
            {
                new MenuListItem
                {
                    // The product entry is chosen once per build: the offering view when that tab
                    // is visible, the portfolio otherwise. A change in visibility only takes
                    // effect after the next Refresh.
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = _userCurrentSettings.IsOfferingTabVisible
                        ? NavigationTypeKey.GoToMyOffering
                        : NavigationTypeKey.GoToMyPortfolio,
                    Text = "Dashboard_MyProduct_Title",
                    Icon = SvgImageProvider.Offering24ButtonIconSource
                },
                new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToMyIndustry,
                    Text = "Dashboard_MyIndustry_Title",
                    Icon = SvgImageProvider.MyIndustry24ButtonIconSource
                },
                new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToMyBusinessTreeAsPrimary,
                    Text = "Dashboard_MyBusiness_Title",
                    Icon = SvgImageProvider.MyBusiness24ButtonIconSource
                },
                new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToEbDownloadSelection,
                    Text = "Dashboard_WebinarCaseStudy",
                    Icon = SvgImageProvider.WebinarsHamburgerIconSource
                },
            }));

            return new[]
            {
                topHamburgerSection,
                servicesSection,
                new MenuSection
                {
                    MenuItems = new MenuListItem[] { new MenuListItem
                    {
                        Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                        CommandParameter = NavigationTypeKey.GoToMySelection,
                        Text = "Main_MySelectionButton_Title",
                        Icon = SvgImageProvider.MySelectionIconSource
                    } }
                },
                eventsAndToolsSection,
                new MenuSection
                {
                    MenuItems = new MenuListItem[] { new MenuListItem
                    {
                        Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                        CommandParameter = NavigationTypeKey.GoToBarcodeScan,
                        Text = "Barcode_Scanner_Title",
                        Icon = SvgImageProvider.Barcode24IconSource
                    }, }
                },
                new MenuSection
                {
                    MenuItems = new MenuListItem[] { new MenuListItem
                    {
                        // This is the same command instance as in the other layout, so refreshing
                        // its enabled state covers either layout that is showing.
                        Command = UpdateContentCommand,
                        Text = "Main_UpdateButton_Title",
                        Icon = SvgImageProvider.UpdateAvailableDarkImageSource,
                        DisabledIcon = SvgImageProvider.DisabledUpdateAvailableDarkImageSource,
                        IsNewContentAvailable = new Func<bool>(() => CanUpdateContent() && !_isAutomaticUpdateEnabled())
                    } }
                },
                new MenuSection
                {
                    MenuItems = new MenuListItem[] { new MenuListItem
                    {
                        Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                        CommandParameter = NavigationTypeKey.GoToSettings,
                        Text = "Dashboard_Settings_Title",
                        Icon = SvgImageProvider.Settings24ButtonIconSource
                    }, new MenuListItem
                    {
                        Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                        CommandParameter = NavigationTypeKey.GoToDocumentDownloadManager,
                        Text = "Settings_DocumentManager_Title",
                        Icon = SvgImageProvider.DownloadForTopBarIconSource,
                        IsNewContentAvailable =() => _waitableDocumentDownloadManager.IsAnyDownloadRunning
                    }, new MenuListItem
                    {
                            Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param, string.Empty))),
                            CommandParameter = NavigationTypeKey.GoToDocumentCategories,
                            Text = "Documents_Browser_Title",
                            Icon = SvgImageProvider.DocumentationSectionIconSource
                        }, new MenuListItem
                    {
                        Command = new DelegateCommand(() => RaiseCommandExecuted(_navigator.ShowRootView(NavigationTypeKey.GoToSearchResult, null))),
                        Text = "Main_SearchButton_Title",
                        Icon = SvgImageProvider.SearchIconSource
                    }, new MenuListItem
                    {
                        Command = new DelegateCommand(() => RaiseCommandExecuted(_navigator.ShowRootView(NavigationTypeKey.GoToContactInfo))),
                        Text = "Main_ContactInfoButton_Title",
                        Icon = SvgImageProvider.ContactInfoImage
                    } }
                }
            };
        }

        /// <summary>
        /// Home always comes first, then My Profile only for a logged-in user, then What's New only
        /// when requested. For example, a logged-out user with What's New visible gets Home
        /// followed by What's New.
        /// </summary>
        private MenuListItem[] GetTopHamburgerSection(bool includeWhatsNew = false)
        {
            var items = new List<MenuListItem>()
            {
                new MenuListItem
                {
                    // Navigates back to the dashboard only when not already at the root. Otherwise
                    // nothing moves and subscribers still get a call with a null task.
                    Command = new DelegateCommand(() =>  RaiseCommandExecuted(!_navigator.IsInRoot ? _navigator.GoBackToTheDashboard(true) : null) ),
                    Text = "Main_HomeButton_Title",
                    Icon = SvgImageProvider.DashboardIconSource
                }
            };

            if (_authenticationManager.IsUserLoggedIn)
            {
                items.Add(new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToMyProfile,
                    Text = "Main_MyProfile_Title",
                    Icon = SvgImageProvider.MyProfileIconSource
                });
            }

            if (includeWhatsNew)
            {
                items.Add(new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToWhatsNew,
                    Text = "WhatsNew_Title",
                    Icon = SvgImageProvider.WhatsNewIconSource
                });
            }

            return items.ToArray();
        }

        private async Task<MenuSection> CreateMenuSectionWithAdHocEvent(IList<MenuListItem> items)
        {
            // The entry is added only when an event exists. If the intro comes back null, the
            // entry is still added with empty text.
            if (_ahEventService.CheckIfEventExists())
            {
                var retval = await _ahEventService.GetEventIntro();
                items.Add(new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToAHEventBrowser,
                    Text = retval?.EventTitle,
                    Icon = SvgImageProvider.AdHocHamburgerIconSource
                });
            }
            // The returned section wraps the same list it was given, now including any added event
            // entry.
            return new MenuSection { MenuItems = items };
        }

        /// <summary>
        /// Changes the given list in place and returns it, which lets the call sit directly inside
        /// CreateMenuSectionWithAdHocEvent.
        /// </summary>
        private IList<MenuListItem> CreateMenuSectionWithServicesShortcut(IList<MenuListItem> items)
        {
            //Service Hamburger Item
            if (!_countryLanguageService.HideServiceTab(_userCurrentSettings.Country, _userCurrentSettings.Language))
            {
                items.Add(new MenuListItem
                {
                    Command = new DelegateCommand(param => RaiseCommandExecuted(GoToAsync((NavigationTypeKey)param))),
                    CommandParameter = NavigationTypeKey.GoToService,
                    Text = "Dashboard_MyServices_Title",
                    Icon = SvgImageProvider.Services24ButtonIconSource
                });
            }
            return items;
        }
    }

}
