/*
 * Builds the navigation tree for the news notifications dashboard and routes the user to the list
 * view for the chosen sections. The constructor blocks until the user settings decide whether
 * several sections may be selected at once. ShowSecondLevel uses that flag to pass either the
 * selected sections or the single selected section on, or to fall back to a jump view.
 * CreateCustomNavigationElement records in client settings that the news was viewed and gets the
 * news from INewsService. It then turns each news category into a divider element under one root
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.VmServices.News;
using ContentItem = VelbeVik.Services.ContentItem.ContentItem;

namespace VelbeVik.SubViews.News
{
    public class NewsNotificationsOverviewViewModel : StickyHeaderViewModelBase
    {
        private readonly IUserCurrentSettings _userCurrentSettings;
        /// <summary>
        /// Prefix for localization keys; it is joined with the first divider's key or a category
        /// id.
        /// </summary>
        private const string NewsLocalizePlaceholder = "NewsOverview_";

        public NewsNotificationsOverviewViewModel(IUserCurrentSettings userCurrentSettings) : base(true, true)
        {
            _userCurrentSettings = userCurrentSettings;
            // Waits synchronously, so MultiselectionEnabled is already set when the constructor
            // returns.
            Task.Run(FillIsMultiSelectionEnabled).Wait();
        }

        private async Task FillIsMultiSelectionEnabled()
        {
            var isChinaDashboard = await _userCurrentSettings.IsChinaDashboard();
            // Multiselection is on only when the settings check yields false.
            MultiselectionEnabled = isChinaDashboard == false;
        }

        protected override Task ShowContent(NavigationElement elem)
        {
            return Task.FromResult(true);
        }

        protected override async Task ShowSecondLevel()
        {
            // With multiselection, all selected sections go to the list; without it, the single
            // selected section is wrapped in a one-item list.
            if (MultiselectionEnabled && SelectedSections.Any())
            {
                await ShowView(NavigationTypeKey.NewsNotificationsOverviewList, SelectedSections);
            }
            else if (MultiselectionEnabled == false && SelectedSection != null)
            {
                await ShowView(NavigationTypeKey.NewsNotificationsOverviewList, new List<Section>
                {
                    SelectedSection
                });
            }
            else
            {
                // With no usable selection, falls back to the MyJump view for this element.
                await ShowView(NavigationTypeKey.MyJump, Element);
            }
        }

        public override bool ForceHideSubsections()
        {
            return true;
        }

        protected override async Task<NavigationElement> CreateCustomNavigationElement()
        {
            bool isNewNewsNotificationsAlreadyViewed;
            using (var uow = UnitOfWorkFactory.Create())
            {
                var repository = new ClientSettingsRepository(uow);
                // TryParse leaves the flag false when the setting is missing or not parseable, so
                // such a case counts as not yet viewed.
                bool.TryParse(repository.Get(ClientSettingType.IsNewNewsNotificationsAlreadyViewed)?.Value, out isNewNewsNotificationsAlreadyViewed);
                if (!isNewNewsNotificationsAlreadyViewed)
                {
                    // Stores true, so later calls skip both this insert and the message below.
                    await repository.InsertOrReplace(new ClientSetting
                    {
                        Id = ClientSettingType.IsNewNewsNotificationsAlreadyViewed,
                        Value = true.ToString()
                    });
                }
            }

            var contentItem = new ContentItem
            {
                Title = "Dashboard_NewsOverview_Title",
                Type = default(ContentType)
            };

            var newsOverview = Resolver.Resolve<INewsService>().GetNewsInfo();
            if (!isNewNewsNotificationsAlreadyViewed)
            {
                // The message goes out only on the call that first set the flag; nothing is sent
                // when no messenger resolves.
                Resolver.Resolve<IMessenger>()?.Send(MessageKeys.NewsAlreadyViewed);
            }

            // One inner list per category id, in the order in which each id first appears.
            var newsGroups = newsOverview.NewsNotificationItems.GroupBy(e => e.Item.NewsNotificationGroupCategoryId).Select(g => g.ToList()).ToList();
            // The first divider's title key drops the "&^@" suffix, while its Key keeps the full
            // string.
            var navigationElementList = new List<NavigationElement>
            {
                new NavigationElement(new ContentItem
                {
                    Title = (NewsLocalizePlaceholder + "NEW&^@".Replace("&^@", string.Empty)).Localize(),
                    Type = ContentType.Divider,
                    Key = "NEW&^@"
                }, null)
            };
            foreach (var newsGroup in newsGroups)
            {
                // Every group holds at least one item, so this yields the id that the group
                // shares.
                var newsNotificationGroupId = newsGroup.FirstOrDefault()?.Item.NewsNotificationGroupCategoryId;
                var navigationElement = new NavigationElement(new ContentItem
                {
                    Title = (NewsLocalizePlaceholder + newsNotificationGroupId).Localize(),
                    Type = ContentType.Divider,
                    Key = newsNotificationGroupId
                }, null);
                navigationElementList.Add(navigationElement);
            }

            // The root needs the child list when it is constructed, so the children's Parent links
            // are set afterwards in a second pass.
            var dashboardNavigationElement = new NavigationElement(contentItem, navigationElementList);
            foreach (var navigationElement in navigationElementList)
            {
                navigationElement.Parent = dashboardNavigationElement;
            }

            return dashboardNavigationElement;
        }
    }
}
