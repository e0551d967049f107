/*
 * Builds an A–Z index of products for display and handles the actions taken on its entries. The
 * constructor loads products at once: the pinyin source and key are used when AppConstants.InChina
 * is set, otherwise titles are used. Items are grouped by upper-cased first letter, and both the
 * groups and the items within them are sorted into ViewItems. Showing an item records it and
 * navigates to its element, while multi-item actions either send the items to the selection view
 * as portfolio entries or compose a mail.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.AZView;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Utilities.Icons;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DRAVEVIO.DRASALIN.Common;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.SubViews.Application
{
    public class AZViewModel : MenuActionViewModel<ContentItem>, IBackable
    {
        readonly Navigator.INavigator _navigator;
        private readonly IMailComposer _mailComposer;
        private readonly IIconProvider _iconProvider;
        private readonly INavigationElementService _navigationElementService;
        private readonly IContentItemService _contentItemService;
        /// <summary>
        /// Fixed at construction, this flag picks both the data source in AcquireData and the
        /// grouping key in LoadItems, so the two always match.
        /// </summary>
        private readonly bool _pinyinLanguage;

        public Collection<AZItemGroup<ContextMenuViewItem<ContentItem>>> ViewItems
        {
            get; private set;
        }

        public AZViewModel(Navigator.INavigator navigator, INavigationElementService navigationElementService,
            IMailComposer mailComposer, IIconProvider iconProvider, IContentItemService contentItemService)
        {
            _navigator = navigator;
            _mailComposer = mailComposer;
            _iconProvider = iconProvider;
            _navigationElementService = navigationElementService;
            _contentItemService = contentItemService;
            _pinyinLanguage = AppConstants.InChina;

            ViewItems = new Collection<AZItemGroup<ContextMenuViewItem<ContentItem>>>();

            // Data is loaded synchronously during construction, so ViewItems is already filled
            // when the constructor returns.
            LoadAllData();
        }

        public Task OnBackAsync()
        {
            // Only raises the scroll-position update and completes immediately.
            RaiseUpdateScrollPosition();
            return Task.FromResult(true);
        }

        private void LoadItems(IEnumerable<ContentItem> items)
        {
            var letter = new Collection<AZItemGroup<ContextMenuViewItem<ContentItem>>>();
            // The group key is the first character of TitlePinyin, or of Title when TitlePinyin is
            // null, upper-cased, so "apple" and "Avocado" both fall under "A". Each key needs at
            // least one character for Substring(0, 1).
            var data = _pinyinLanguage ?
                items.GroupBy(
                        x =>
                        { return (x.TitlePinyin ?? x.Title).Substring(0, 1).ToUpper(); },
                        (alphabet, subList) =>
                        {
                            // Items within a letter are sorted by the same text that produced the
                            // key, so the order inside a group agrees with the order of the
                            // groups.
                            return new { Alphabet = alphabet, SubList = subList.OrderBy(x => x.TitlePinyin ?? x.Title).ToList() };
                        }).OrderBy(x => x.Alphabet) :
                items.GroupBy(
                        x =>
                        { return x.Title.Substring(0, 1).ToUpper(); },
                        (alphabet, subList) =>
                        {
                            return new { Alphabet = alphabet, SubList = subList.OrderBy(x => x.Title).ToList() };
                        }).OrderBy(x => x.Alphabet);

            foreach (var value in data)
            {
                var child = new AZItemGroup<ContextMenuViewItem<ContentItem>>
                {
                    Name = value.Alphabet
                };

                foreach (var contentItem in value.SubList)
                {
                    child.Children.Add(CreateViewItem(contentItem));
                }

                letter.Add(child);
            }

            // A new collection replaces ViewItems rather than the old one being cleared and
            // refilled.
            ViewItems = letter;
        }

        private void LoadAllData()
        {
            var items = AcquireData();

            LoadItems(items);
        }
        private IEnumerable<ContentItem> AcquireData()
        {
            if (!_pinyinLanguage)
            {
                return _contentItemService.GetProducts();
            }

            return _contentItemService.GetProductsPinyin();
        }
        protected override void PopulateViewItem(ContextMenuViewItem<ContentItem> viewItem, ContentItem item)
        {
            viewItem.Text = item.Title;
            //if groupname is empty, the description of the item is displayed otherwise show group name.
            viewItem.SubText = string.IsNullOrWhiteSpace(item.ParentName) ? item.Description : item.ParentName;
            // The icon depends only on the item's content type, and icons are always enabled in
            // this list.
            viewItem.Icon = _iconProvider.GetIconByContentType(item.Type);
            viewItem.IsIconEnabled = true;
        }

        protected override IEnumerable<MenuAction> SingleItemActionSelector(ContentItem item) { return ActionSelector.AzItemSingleActions(item); }

        protected override IEnumerable<MenuAction> MultipleItemsActionSelector(IEnumerable<ContentItem> items)
        {
            return ActionSelector.AzItemMultipleActions(items);
        }

        protected override async Task ShowItemAction(ContextMenuViewItem<ContentItem> viewItem)
        {
            // A null selection is ignored, and LastSelectedItem stays as it was.
            if (viewItem == null)
            {
                return;
            }

            var navigationElement = _navigationElementService.GetForContentKey(viewItem.Item.Key, true, true);

            // Set before the awaited navigation, so the item is already recorded while the view is
            // being shown.
            LastSelectedItem = viewItem;

            await _navigator.ShowView(navigationElement, true);
        }

        public ContextMenuViewItem<ContentItem> LastSelectedItem { get; private set; }


        protected override bool AddCanExecute() => true;

        protected override async Task AddToPortfolio(IEnumerable<ContentItem> items)
        {
            // Each item becomes a custom portfolio entry linked by its key and title, with
            // ContentType.None. The list is handed to MySelectionView and not saved here.
            var portfolioContentBoList = items.Select(contentItem => new PortfolioContentBO(null, contentItem.Title, contentItem.Key, LinkedItemType.ContentItem, false, false, PortfolioKind.Custom, ContentType.None)).ToList();

            await this._navigator.ShowView(NavigationTypeKey.MySelectionView, new SubViews.Portfolios.MySelectionViewParameter(portfolioContentBoList, false));
        }

        protected override bool SendEmailCanExecute() => true;

        protected override async Task SendEmail(IEnumerable<ContentItem> items)
        {
            // Select is lazy, so the adapters are only built when Compose enumerates them.
            var adaptedItems = items.Select(x => new ContentMailAdapter(x, _navigationElementService));

            await _mailComposer.Compose(adaptedItems);
        }
    }
}
