/*
 * Wraps one news item for the dashboard. Command builds a tap action: non-video items navigate to
 * the news details view, and video items open the first link in the browser and record a click.
 * Both paths then call MarkAsRead, which persists the read state only for new items, clears IsNew
 * and raises NewsHasBeenRead so the owning tile can redraw. PublishDate formats the publication
 * date with the user's current culture.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;
using VelbeVik.Navigator;
using VelbeVik.Services;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.News;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using DRAVEVIO.DRASALIN.Common.Gateways;

namespace VelbeVik.Controls.Dashboard
{
    public class NewsContentPO
    {
        private readonly INavigator _navigator;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly ITrackingService _trackingService;

        public NewsContentPO(NewsContentDto newsContentDto, INavigator navigator, IUnitOfWorkFactory unitOfWorkFactory, IUserCurrentSettings userCurrentSettings, ITrackingService trackingService)
        {
            _navigator = navigator;
            _unitOfWorkFactory = unitOfWorkFactory;
            _userCurrentSettings = userCurrentSettings;
            _trackingService = trackingService;
            Item = newsContentDto;
        }

        public NewsContentDto Item { get; }

        /// <summary>
        /// A new command is built on every read, and the branch follows Item.IsVideo at that
        /// moment. Bound views pass the news DTO as the command parameter.
        /// </summary>
        public DelegateCommand Command
        {
            get
            {
                DelegateCommand result;
                if (!Item.IsVideo)
                {
                    result = new DelegateCommand<NewsContentDto>(async (selectedItem) =>
                    {
                        // Navigation is awaited first, so the item is marked as read only after
                        // the details view has been shown.
                        await _navigator.ShowView(VelbeVik.Services.Navigation.NavigationTypeKey.NewsDetailsWhatsHappening, selectedItem);
                        await MarkAsRead();
                    });
                }
                else
                {
                    result = new DelegateCommand<NewsContentDto>(async (selectedItem) =>
                    {
                        // With no links, FirstOrDefault yields null, so a null address reaches
                        // tracking and ShowBrowser. OpenLinkAction is not awaited, so MarkAsRead
                        // can start before the browser opens.
                        OpenLinkAction(selectedItem.Links.FirstOrDefault()?.Url);
                        await MarkAsRead();
                        await TrackSelectItem();
                    });
                }
                return result;
            }
        }


        /// <summary>
        /// Runs the tracking call on the thread pool, so the tap handler does not wait for the
        /// event to be sent.
        /// </summary>
        private Task TrackSelectItem()
        {
            return Task.Run(() => 
            {
                _trackingService.TrackEvent(EventsToTrack.NewsClick.GetDescription());
            });
        }

        public event EventHandler NewsHasBeenRead;

        #region Helpers

        private async void OpenLinkAction(string address)
        {
            GoogleAnalyticsGateway.TrackAction(Actions.NewsItem, address);
            await _navigator.ShowBrowser(address);
        }


        /// <summary>
        /// Does nothing for items already read. Otherwise it loads the stored NewsItem by NewsId in
        /// its own unit of work, marks it as read and awaits the update. The in-memory flag is
        /// cleared and the event raised only after the unit of work is disposed.
        /// </summary>
        private async Task MarkAsRead()
        {
            if (Item.IsNew)
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var repo = new VelbeVik.Services.Base.Repository.Repository<NewsItem>(uow);
                    var dbItem = repo.GetByKey(Item.NewsId);
                    dbItem.MarkAsRead();
                    await repo.Update(dbItem);
                }

                Item.IsNew = false;
                NewsHasBeenRead?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        public string PublishDate
        {
            get
            {
                // Videos show no date, so their tiles get an empty string.
                return Item.IsVideo ? string.Empty : Item.PublicationDate.DateTimeToConnectCultureInfoString(_userCurrentSettings.CultureInfo);
            }
        }
    }
}
