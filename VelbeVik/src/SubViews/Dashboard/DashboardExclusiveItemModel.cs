/*
 * Backs a dashboard tile for one portfolio entry. Command opens that entry according to its kind,
 * and GetIconProperties works out the tile's icon state. Both read PortfolioContent, so it must be
 * set before the command runs or icons are requested.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Icons;
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.SubViews.Dashboard
{
    public class DashboardExclusiveItemModel
    {
        private readonly INavigator _navigator;
        private readonly IIconProvider _iconProvider;
        private readonly IDocumentService _documentService;
        /// <summary>
        /// Icon state returned by GetIconProperties for one tile.
        /// </summary>
        public class IconProperties
        {
            public ImageProxy ImageProxy { get; set; }

            public bool IsAvailableOffline { get; set; }

            public bool IsUpdated { get; set; }

            public bool IconEnabled { get; set; }
        }

        public DashboardExclusiveItemModel(INavigator navigator,
            IDocumentService documentService,
            IIconProvider iconProvider)
        {
            _navigator = navigator;
            _iconProvider = iconProvider;
            _documentService = documentService;

            // The command only wraps CommandAction, and all routing is decided there at execution
            // time.
            Command = new DelegateCommand(async () => { await CommandAction(); });
        }

        private async Task CommandAction()
        {
            // For documents, content-item links are resolved through the document service and
            // skipped when unavailable, and file links open as a local file by GUID. Other link
            // types do nothing.
            if (PortfolioContent.IsDocument)
            {
                if (PortfolioContent.Type == LinkedItemType.ContentItem)
                {
                    var documentItem = _documentService.GetContentItemCorrespondingDocument(PortfolioContent.ContentKey, PortfolioContent.DravevioDocumentPartId, false);
                    // An unavailable document ends the command silently, without navigating.
                    if (documentItem.IsUnavailable) return;
                    await _navigator.ShowDocument(documentItem, false);
                }
                else if (PortfolioContent.Type == LinkedItemType.File)
                    await _navigator.ShowLocalFile(Guid.Parse(PortfolioContent.ContentKey));
            }
            else
            {
                // For non-documents, videos and web links have dedicated navigation, and
                // everything else goes through the navigation element for the content key.
                switch (PortfolioContent.ContentType)
                {
                    case ContentType.Video:
                        // ContentKey must be a GUID string, because Guid.Parse throws
                        // FormatException otherwise.
                        await _navigator.ShowView(NavigationTypeKey.VideoDetail, Guid.Parse(PortfolioContent.ContentKey));
                        break;
                    case ContentType.WebLink:
                        await this._navigator.ShowBrowser(PortfolioContent.Url);
                        break;
                    default:
                        // The navigation element service is resolved from the container when the
                        // command runs, not injected.
                        var navigationElementService = Resolver.Resolve<INavigationElementService>();
                        var navigationElement = navigationElementService.GetForContentKey(PortfolioContent.ContentKey, false, true);
                        // Root items map their key to a fixed navigation type, while every other
                        // item is shown through its navigation element.
                        if (navigationElement.ContentItem.Type == ContentType.Root)
                        {
                            await this._navigator.ShowView(RootElementNames.ToNavigationTypeKey(navigationElement.ContentItem.Key));
                        }
                        else
                        {
                            await this._navigator.ShowView(navigationElement);
                        }
                        break;
                }
            }
        }

        public PortfolioContentBO PortfolioContent { get; set; }

        public string ImagePath { get; set; }

        public DelegateCommand Command { get; set; }

        public IconProperties GetIconProperties()
        {
            var additionalData = _iconProvider.GetAdditionalElementsIcon(PortfolioContent);

            // IconEnabled is true for folders or for offline-available content. For example, a
            // folder that is not offline is enabled, and a document that is not offline is
            // disabled.
            return new IconProperties()
            {
                ImageProxy = _iconProvider.GetIcon(PortfolioContent),
                IsAvailableOffline = additionalData.IsAvailableOffline,
                IsUpdated = additionalData.IsUpdated,
                IconEnabled = PortfolioContent.IsFolder || additionalData.IsAvailableOffline
            };
        }
    }
}
