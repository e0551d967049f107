/*
 * Turns TrainingItem data into TrainingViewItem objects and wires their behaviour to the services.
 * Each item gets an initial registration flag from the user's training list. It also gets register
 * and unregister delegates that call the training service and show a localized alert. A details
 * command opens a modal with the item itself, and a web-page command builds a URL for each
 * platform, opens it in the browser and then tracks the visit. The delegates return true only on a
 * success status code, and TrainingViewItem relies on that to flip its own flag.
 */
using DRAVEVIO.DRASALIN.Common.Exceptions;
using TrainingResult = DRAVEVIO.DRASALIN.CommunicationModel.Enum.MyLearningBackendStatusCode;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Training;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Navigator;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace VelbeVik.SubViews.Trainings
{
    public class TrainingViewItemFactory : ITrainingViewItemFactory
    {
        private const string AndroidTrainingWebPageUrl = "https://learning.example/coursepage/{0}/ExpertusONE_1";
        private const string TrainingWebPageUrl = "https://learning.example/?q=share/learning/class-details/";
        private const string VisitParameter = "&visitwebsite=1";

        private readonly INavigator _navigator;
        private readonly IPopupManager _popupManager;
        private readonly ITrainingService _trainingService;
        private readonly ITrackingService _trackingService;

        public TrainingViewItemFactory(
            ITrainingService trainingService,
            IPopupManager popupManager,
            INavigator navigator,
            ITrackingService trackingService)
        {
            _navigator = navigator;
            _popupManager = popupManager;
            _trainingService = trainingService;
            _trackingService = trackingService;
        }

        /// <summary>
        /// Creates a TrainingViewItem instance from provided TrainingItem data.
        /// </summary>
        public TrainingViewItem CreateTrainingViewItem(TrainingItem trainingItem)
        {
            // IsUserRegistered is computed once here. Later service-side changes reach the item
            // only through its own toggle. The lambdas capture trainingItem, so each delegate is
            // bound to this training's id.
            var trainingViewItem = new TrainingViewItem
            {
                Item = trainingItem,
                IsUserRegistered = IsUserRegisteredToTraining(trainingItem.ConnectTrainingId),
                TrainingRegister = async () => await RegisterToTraining(trainingItem.ConnectTrainingId),
                TrainingUnRegister = async () => await UnRegisterFromTraining(trainingItem.ConnectTrainingId)
            };

            // The view item itself, not the raw TrainingItem, is passed as the modal's parameter.
            trainingViewItem.ShowEventCommand = new DelegateCommand(() =>
            {
                _navigator.ShowModal(NavigationTypeKey.TrainingDetails, trainingViewItem);
            });

            // The command's CanExecute requires a non-empty ConnectTrainingId. This keeps the
            // Substring call below from running on a null id.
            trainingViewItem.OpenWebPageCommand = new DelegateCommand(async () =>
            {
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // This keeps the text after the last underscore, so "ABC_123" gives "123".
                    // With no underscore, LastIndexOf returns -1 and the whole id is used.
                    var szeedParam = trainingItem.ConnectTrainingId
                        .Substring(trainingItem.ConnectTrainingId.LastIndexOf('_') + 1);
                    await _navigator.ShowBrowser(string.Format(AndroidTrainingWebPageUrl, szeedParam));
                }
                else
                {
                    // On other platforms the full id is appended to the base URL, followed by the
                    // visit parameter.
                    await _navigator.ShowBrowser(TrainingWebPageUrl + trainingItem.ConnectTrainingId + VisitParameter);
                }
                // Tracking runs only after ShowBrowser completes without throwing.
                _trackingService.TrackEvent(EventsToTrack.TrainingWebsiteVisited.GetDescription());
            },
                () => !string.IsNullOrEmpty(trainingItem.ConnectTrainingId));

            return trainingViewItem;
        }

        private async Task<bool> RegisterToTraining(string trainingId)
        {
            try
            {
                var trainingServiceResult = await _trainingService
                    .RegisterToTraining(trainingId);

                // A null result makes the null-conditional comparison false. It therefore counts
                // as failure and produces the error alert.
                var isSuccess = trainingServiceResult?.StatusCode == (int)TrainingResult.Success;

                // The success alert is shown only when the result is a success.
                await _popupManager.DisplaySimpleAlert(isSuccess
                    ? "Trainings_RegisterSuccessAndEmailSent".Localize()
                    : "Trainings_RegisterError".Localize());

                return isSuccess;
            }
            catch (Exception exception)
            {
                // Only these two exception types show the error alert. Any other exception returns
                // false with no alert.
                if (exception is TrainingRegistrationFailureException
                    || exception is NullTrainingRegistrationResultException)
                {
                    await _popupManager.DisplaySimpleAlert("Trainings_RegisterError".Localize());
                }

                return false;
            }
        }

        /// <summary>
        /// This mirrors RegisterToTraining, with unregister calls and unregister messages.
        /// </summary>
        private async Task<bool> UnRegisterFromTraining(string trainingId)
        {
            try
            {
                var trainingServiceResult = await _trainingService
                    .UnregisterFromTraining(trainingId);

                var isSuccess = trainingServiceResult?.StatusCode == (int)TrainingResult.Success;

                // As with registering, the success alert is shown only when the result is a
                // success.
                await _popupManager.DisplaySimpleAlert(isSuccess
                    ? "Trainings_UnregisterSuccess".Localize()
                    : "Trainings_UnregisterError".Localize());

                return isSuccess;
            }
            catch (Exception exception)
            {
                // As with registering, any other exception type returns false silently.
                if (exception is TrainingRegistrationFailureException
                    || exception is NullTrainingRegistrationResultException)
                {
                    await _popupManager.DisplaySimpleAlert("Trainings_UnregisterError".Localize());
                }

                return false;
            }
        }

        /// <summary>
        /// This is a synchronous lookup that returns true when any id in the user's training list
        /// equals trainingId exactly.
        /// </summary>
        private bool IsUserRegisteredToTraining(string trainingId)
        {
            return _trainingService.GetUserTraining()
                .Any(t => t == trainingId);
        }
    }
}
