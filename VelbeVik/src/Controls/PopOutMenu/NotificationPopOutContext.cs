using System.Collections.Generic;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.Services.Pis;
using VelbeVik.Utilities;

namespace VelbeVik.Controls.PopOutMenu
{
    /// <summary>
    /// Popout view model that shows a notification to users
    /// </summary>
    /// <seealso cref="IPopOutContext" />
    public class NotificationPopOutContext : IPopOutContext
    {
        private readonly IExternalAppOpener _appOpener;
        private readonly INavigator _navigator;
        protected readonly IUnitOfWorkFactory UnitOfWorkFactory;
        private readonly OpenProductHelper _openHelper;

        /// <summary>
        /// Services are resolved at construction, so they must already be registered in the
        /// resolver.
        /// </summary>
        public NotificationPopOutContext()
        {
            _appOpener = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IExternalAppOpener>();
            _navigator = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<INavigator>();
            UnitOfWorkFactory = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IUnitOfWorkFactory>();
            var navigationElementService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<INavigationElementService>();
            var subProductService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<ISubProductService>();
            _openHelper = new OpenProductHelper(_navigator, DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IPopupManager>(), subProductService, navigationElementService);
        }

        /// <summary>
        /// Close popout action command
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public DelegateCommand CloseCommand { get; set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Gets the URL title.
        /// </summary>
        /// <value>
        /// The URL title.
        /// </value>
        public string UrlTitle { get; internal set; }

        /// <summary>
        /// Gets the URL link.
        /// </summary>
        /// <value>
        /// The URL link.
        /// </value>
        public string UrlLink { get; internal set; }

        public IEnumerable<MassNotificationsProduct> Products { get; set; }

        /// <summary>
        /// Gets the open product command.
        /// </summary>
        /// <value>
        /// The open product command.
        /// </value>
        public DelegateCommand<MassNotificationsProduct> OpenProductCommand => new DelegateCommand<MassNotificationsProduct>(OpenProduct);

        /// <summary>
        /// Gets the open URL command.
        /// </summary>
        /// <value>
        /// The open URL command.
        /// </value>
        public DelegateCommand<string> OpenLinkCommand => new DelegateCommand<string>(OpenLink);

        /// <summary>
        /// Ignores a null product, and also does nothing while the product details view is already
        /// shown in standard mode.
        /// </summary>
        private async void OpenProduct(MassNotificationsProduct product)
        {
            if(product == null || (_navigator.CurrentPresentationMode == PresentationMode.Standard && _navigator.CurrentView == NavigationTypeKey.ProductDetails))
                return;

            // The tap is tracked with the product CID before the page is opened.
            GoogleAnalyticsGateway.TrackAction(Actions.ProductInformationNotification, product.CID);

            await _openHelper.OpenProductPage(product);
        }

        /// <summary>
        /// Links are ignored while the product details view is shown in a non-standard presentation
        /// mode.
        /// </summary>
        private async void OpenLink(string url)
        {
            if (_navigator.CurrentView == NavigationTypeKey.ProductDetails && _navigator.CurrentPresentationMode != PresentationMode.Standard)
            {
                return;
            }

            // ConnectUtils decides whether the URL goes to the external opener or to the in-app
            // browser.
            if (ConnectUtils.CheckIfOpenInWebView(url))
                await _appOpener.OpenUri(url);
            else
                await _navigator.ShowBrowser(url, true);
        }
    }
}
