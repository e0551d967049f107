/*
 * Drives the news category selection screen. It builds the navigation tree of news categories from
 * the news service, restores and saves which sections are selected, and opens the list or
 * second-level view for that choice. The constructor blocks until the _isChinaDashboard flag is
 * read and until the base initialisation and the restore of the saved selection have run. The
 * selection is stored as a single client setting of content keys, each followed by "|". It is
 * written on every SelectedSections change and split back on start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.VmServices.News;
using AutoMapper;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Autofac;

namespace VelbeVik.SubViews.News
{
    public class NewsOverviewViewModel : StickyHeaderViewModelBase
    {
        private readonly IUserCurrentSettings _userCurrentSettings;
        private const string NewsLocalizePlaceholder = "NewsOverview_";
        private bool _isChinaDashboard;

        /// <summary>
        /// Reads the flag first, because MultiselectionEnabled and CreateCustomNavigationElement
        /// both depend on it; when the flag is true, only a single section can be chosen.
        /// </summary>
        public NewsOverviewViewModel(IUserCurrentSettings userCurrentSettings) : base(false, true)
        {
	        _userCurrentSettings = userCurrentSettings;
	        Task.Run(FillIsChinaDashboard).Wait();

	        MultiselectionEnabled = _isChinaDashboard ? false : true;
            PropertyChanged += OnPropertyChanged;
            UseCustomNavigationElement = true;

            // Blocks until selections saved earlier are restored into SelectedSections.
            Task.Run(InitNewViewModel).Wait();
        }

	    private async Task FillIsChinaDashboard()
	    {
		    _isChinaDashboard = await _userCurrentSettings.IsChinaDashboard();  
	    }

        /// <summary>
        /// Restores the saved selection once the base has set up Sections. Keys with no matching
        /// section are skipped, including the empty entry left by the trailing "|": "A|B|" splits
        /// into "A", "B" and "".
        /// </summary>
        protected override async Task InitNewViewModel()
        {
            await base.InitNewViewModel();

            using (var uow = UnitOfWorkFactory.Create())
            {
                var repo = new ClientSettingsRepository(uow);

                var settings = repo.Get(ClientSettingType.NewsSelection);
                if (!string.IsNullOrEmpty(settings?.Value) && Sections != null)
                {
                    var selectedContentKeyArray = settings.Value.Split('|');
                    foreach (var selectedNewsCategoriesContentKey in selectedContentKeyArray)
                    {
                        var selectedSection = Sections.FirstOrDefault(section => section.Element.ContentKey == selectedNewsCategoriesContentKey);
                        if (selectedSection != null)
                        {
                            SelectedSections.Add(selectedSection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the selection whenever SelectedSections is reported changed, rebuilding the whole
        /// value; sections A and B give "A|B|".
        /// </summary>
        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(SelectedSections))
            {
                using (var uow = UnitOfWorkFactory.Create())
                {
                    var repo = new ClientSettingsRepository(uow);
                    var clientSetting = new ClientSetting
                    {
                        Id = ClientSettingType.NewsSelection,
                        Value = SelectedSections.Aggregate(string.Empty, (current, selectedSection) => current + selectedSection.Element.ContentKey + "|")
                };
            
                    await repo.InsertOrReplace(clientSetting);
                }
            }
        }

        protected override Task ShowContent(NavigationElement elem)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// With multiselection, all selected sections are passed; with single selection,
        /// SelectedSection is wrapped in a one-item list. Either way the list view receives the
        /// List of sections that OnNavigatedTo expects. With nothing selected, the second-level
        /// view opens for Element instead.
        /// </summary>
        protected override async Task ShowSecondLevel()
        {
            if (MultiselectionEnabled && SelectedSections.Any())
            {
                await ShowView(NavigationTypeKey.NewsOverviewListView, SelectedSections);
            } 
            else if (!MultiselectionEnabled && SelectedSection != null)
            {
                await ShowView(NavigationTypeKey.NewsOverviewListView, new List<Section> {SelectedSection});
            }
            else
            {
                await ShowView(NavigationTypeKey.NewsOverviewSecondView, Element);
            }
        }

        public override bool ForceHideSubsections()
        {
            return true;
        }

        /// <summary>
        /// Records in client settings that the news overview changed, then builds a root element
        /// with one child per news category.
        /// </summary>
        protected override async Task<NavigationElement> CreateCustomNavigationElement()
        {
            using (var uow = UnitOfWorkFactory.Create())
            {
                var newsCategoriesRepository = new ClientSettingsRepository(uow);
                await newsCategoriesRepository.InsertOrReplace(new ClientSetting { Id = ClientSettingType.NewsOverviewChanged, Value = true.ToString() });
            }

		    ContentItem contentItem = new ContentItem()
		    {
				Title = "NewsOverview_Title",
				Type = ContentType.NA
		    };
			
			var newsInfo = Resolver.Resolve<INewsService>().GetNewsInfo();

			// GroupBy keeps categories in the order of their first item, so the children follow
			// the service's item order; every group has at least one item.
			var newsCategories = newsInfo.NewsItems.GroupBy(e => e.Item.CategoryId).Select(g => g.ToList()).ToList();
            var list = new List<NavigationElement>();

            // The last-update entry goes first, and only when _isChinaDashboard is set and some
            // item is from the last update. Its title key is "NewsOverview_" plus "NEW", while its
            // Key keeps the marker that NewsOverviewListViewModel checks.
            if (_isChinaDashboard)
            {
                if (newsInfo.NewsItems.Any(item => item.Item.IsFromTheLastUpdate))
                {
                    list.Add(new NavigationElement(new ContentItem
                    {
						Title = $"{NewsLocalizePlaceholder}NEW&^@".Replace("&^@", string.Empty).Localize(),
						Type = ContentType.Plain,
						Key = "NEW&^@"
					}));
                }
            }

            foreach (var newsCategory in newsCategories)
		    {
		        // The localization key is "NewsOverview_" followed by the category id.
		        var newsCategoryKey = newsCategory.FirstOrDefault()?.Item.CategoryId;
				NavigationElement newsCategoryNavigationElement = new NavigationElement(new ContentItem
				{
					Title = $"{NewsLocalizePlaceholder}{newsCategoryKey}".Localize(),
					Type = ContentType.Plain,
					Key = newsCategoryKey
				});

			    list.Add(newsCategoryNavigationElement);
			}

            // Reorders the list in place; the returned reference is the same list.
            MoveLocalNewsToRightSideOfTheScreen(list);
            
			NavigationElement navigationElement = new NavigationElement(contentItem, list);
		    
            // Children get their parent set after the root is created, because the root needs the
            // finished list.
            foreach (var item in list)
		    {
				item.Parent = navigationElement;
			}

	        return navigationElement;
	    }

        /// <summary>
        /// Moves the first element whose ContentKey is "LOCAL" to the end of the list; a list
        /// without one is left unchanged.
        /// </summary>
        private static List<NavigationElement> MoveLocalNewsToRightSideOfTheScreen(List<NavigationElement> navigationList)
        {
	        var localItem = navigationList.FirstOrDefault(item => item.ContentKey == "LOCAL");
	        if (localItem != null)
	        {
		        navigationList.Remove(localItem);
		        navigationList.Add(localItem);
	        }
	        return navigationList;
        }
    }
}
