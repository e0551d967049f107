/*
 * Builds NewsContentPO objects for the dashboard's news items. Each one gets the given dto plus
 * the navigator, unit-of-work factory, user settings and tracking service that were injected into
 * this factory once.
 */
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Tracking;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class NewsContentPOFactory : INewsContentPOFactory
    {
        readonly INavigator _navigator;
        readonly IUnitOfWorkFactory _unitOfWorkFactory;
        readonly IUserCurrentSettings _userCurrentSettings;
        readonly ITrackingService _trackingService;

        public NewsContentPOFactory(INavigator navigator, IUnitOfWorkFactory unitOfWorkFactory, IUserCurrentSettings userCurrentSettings,
            ITrackingService trackingService)
        {
            _navigator = navigator;
            _unitOfWorkFactory = unitOfWorkFactory;
            _userCurrentSettings = userCurrentSettings;
            _trackingService = trackingService;
        }

        /// <summary>
        /// Each call makes a new NewsContentPO for the given dto. Nothing is cached, so two calls
        /// with the same dto give two separate objects.
        /// </summary>
        public NewsContentPO CreateNewsContentPO(NewsContentDto newsContentDto) =>
            new NewsContentPO(newsContentDto, _navigator, _unitOfWorkFactory, _userCurrentSettings, _trackingService);
    }
}
