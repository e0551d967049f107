/*
 * Builds the news list for a set of sections. Each section's content key selects items from the
 * news service's notification list. The selections are concatenated and then deduplicated by
 * NewsId. Going back raises a scroll-position update.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Navigator;
using VelbeVik.VmServices.News;
using static VelbeVik.SubViews.StickyHeader.StickyHeaderViewModelBase;

namespace VelbeVik.SubViews.News
{
    public class NewsNotificationsOverviewListViewModel : ViewModelBase, INavigable, IBackable
    {
        #region Fields

        protected readonly INavigator Navigator;
        private readonly INewsService _newsService;
        #endregion

        #region Properties

        public IEnumerable<NewsContentPO> NewsInfo { get; private set; }
        public string Title { get; private set; }

        #endregion

        public NewsNotificationsOverviewListViewModel()
        {
            Navigator = Resolver.Resolve<INavigator>();
            _newsService = Resolver.Resolve<INewsService>();
        }

        public virtual Task OnBackAsync()
        {
            RaiseUpdateScrollPosition();
            return Task.FromResult(true);
        }

        public Task OnNavigatedTo(object parameter)
        {
            // Returns false for any other parameter and leaves NewsInfo and Title unchanged.
            if (!(parameter is List<Section> collection))
            {
                return Task.FromResult(false);
            }

            Title = string.Empty;
            var newsPO = new List<NewsContentPO>();

            // An empty section list skips the news service entirely and yields an empty NewsInfo.
            if (collection.Any())
            {
                var newsCategoryContext = _newsService.GetNewsInfo();
                foreach (var section in collection)
                {
                    // This key selects items flagged as coming from the last update rather than
                    // matching on a category.
                    if (section.Element.ContentItem.Key == "NEW&^@")
                    {
                        newsPO.AddRange(newsCategoryContext.NewsNotificationItems.Where(newsItem => newsItem.Item.IsFromTheLastUpdate));
                    }
                    else if (section.Element.ContentItem.Key == "ALL")
                    {
                        // The ALL, market info and sales tools keys are matched against
                        // CategoryId, while any other key in the else branch is matched against
                        // ParentCategoryId.
                        newsPO.AddRange(newsCategoryContext.NewsNotificationItems.Where(newsItem => newsItem.Item.CategoryId == section.Element.ContentItem.Key));
                    }
                    else if (section.Element.ContentItem.Key == "NEWSOVERVIEW_MARKETINFO")
                    {
                        newsPO.AddRange(newsCategoryContext.NewsNotificationItems.Where(newsItem => newsItem.Item.CategoryId == section.Element.ContentItem.Key));
                    }
                    else if (section.Element.ContentItem.Key == "NEWSOVERVIEW_SALESTOOLS")
                    {
                        newsPO.AddRange(newsCategoryContext.NewsNotificationItems.Where(newsItem => newsItem.Item.CategoryId == section.Element.ContentItem.Key));
                    }
                    else
                    {
                        newsPO.AddRange(newsCategoryContext.NewsNotificationItems.Where(newsItem => newsItem.Item.ParentCategoryId == section.Element.ContentItem.Key));
                    }
                }
            }

            // An item matched by several sections appears only once in the result.
            NewsInfo = newsPO.DistinctBy(newsItem => newsItem.Item.NewsId);

            return Task.FromResult(true);
        }
    }
}
