/*
 * Keeps the current user's registered trainings as a JSON list of ids in the profile and updates
 * it after the server accepts a register or unregister request. Each change posts to the URL built
 * for the training and checks the reply. It then edits the list, saves the profile, refreshes
 * notifications and tracks an event. The _executingAction flag lets only one of these requests run
 * at a time, and a second call made while one is pending returns null at once.
 */
using VelbeVik.Services.Download;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Services.UserProfile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using DRAVEVIO.DRASALIN.Common.Exceptions;
using DRAVEVIO.DRASALIN.Common.Helper;
using Newtonsoft.Json;

namespace VelbeVik.Services.Training
{
    public class TrainingService : ITrainingService
    {
        private readonly IDownloadService _downloadService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IUserProfileService _userProfileService;
        private readonly INotificationServiceProxy _notificationsService;
        private readonly ITrackingService _trackingService;

        /// <summary>
        /// Set at the start of a register or unregister call; cleared before each failure throw
        /// shown here and after the profile save.
        /// </summary>
        private bool _executingAction;

        public TrainingService(
            IDownloadService downloadService,
            IUrlGenerator urlGenerator,
            IUserProfileService userProfileService,
            INotificationServiceProxy notificationServiceProxy,
            ITrackingService trackingService)
        {
            _downloadService = downloadService;
            _urlGenerator = urlGenerator;
            _userProfileService = userProfileService;
            _notificationsService = notificationServiceProxy;
            _trackingService = trackingService;
        }

        public IList<string> GetUserTraining()
        {
            var profile = _userProfileService.GetCurrentProfile();
            // An empty or missing value gives an empty list; otherwise the stored JSON, such as
            // ["t1","t2"], is parsed as it is.
            return string.IsNullOrEmpty(profile.RegisteredTrainings) ? Enumerable.Empty<string>().ToList() : JsonConvert.DeserializeObject<List<string>>(profile.RegisteredTrainings);
        }

        public async Task<TrainingRegistration> RegisterToTraining(string trainingId)
        {
            // A call that arrives while another request is in flight is ignored, and the caller
            // sees null rather than an exception.
            if (_executingAction)
            {
                return null;
            }

            _executingAction = true;

            TrainingRegistration result;
            try
            {
                result =
                    await _downloadService.PostAsync<TrainingRegistration>(
                        _urlGenerator.GetRegisterToTrainingAbsoluteUrl(trainingId));
            }
            catch (System.Net.Http.HttpRequestException)
            {
                _executingAction = false;
                // A network failure is reported with the same exception type as a null reply, so
                // the two cases cannot be told apart by type.
                throw new NullTrainingRegistrationResultException("Null result");
            }

            if (result == null)
            {
                _executingAction = false;
                throw new NullTrainingRegistrationResultException("Null result");
            }

            // Any status code other than 1 counts as a failure, and the profile is left untouched
            // in every failure case.
            if (result.StatusCode != 1)
            {
                _executingAction = false;
                throw new TrainingRegistrationFailureException("Result status: failure");
            }

            var profile = _userProfileService.GetCurrentProfile();
            if (!string.IsNullOrEmpty(profile.RegisteredTrainings))
            {
                var trainings = JsonConvert.DeserializeObject<List<string>>(profile.RegisteredTrainings);

                // Adding only when the id is absent keeps ids unique; registering "t2" on
                // ["t1","t2"] leaves the list unchanged but still saves and tracks.
                if (trainings.All(t => t != trainingId))
                {
                    trainings.Add(trainingId);
                }

                profile.RegisteredTrainings = JsonConvert.SerializeObject(trainings);
            }
            else
            {
                profile.RegisteredTrainings = JsonConvert.SerializeObject(new List<string>() { trainingId });
            }

            // The profile is saved before the event is tracked; a throw from saving skips the
            // tracking, and the flag is cleared either way.
            try
            {
                await SaveProfile(profile);
            }
            finally
            {
                _executingAction = false;
            }

            // Tracking happens only after a successful save, by which point the flag has already
            // been cleared.
            _trackingService.TrackEvent(EventsToTrack.RegisterToTraining.GetDescription());

            return result;
        }

        public async Task<TrainingRegistration> UnregisterFromTraining(string trainingId)
        {
            if (_executingAction)
            {
                return null;
            }

            _executingAction = true;

            TrainingRegistration result;
            try
            {
                result =
                    await _downloadService.PostAsync<TrainingRegistration>(
                        _urlGenerator.GetUnRegisterFromTrainingAbsoluteUrl(trainingId));
            }
            catch (System.Net.Http.HttpRequestException)
            {
                _executingAction = false;
                throw new NullTrainingRegistrationResultException("Null result");
            }

            if (result == null)
            {
                _executingAction = false;
                throw new NullTrainingRegistrationResultException("Null result");
            }

            if (result.StatusCode != 1)
            {
                _executingAction = false;
                throw new TrainingRegistrationFailureException("Result status: failure");
            }

            var profile = _userProfileService.GetCurrentProfile();
            if (!string.IsNullOrEmpty(profile.RegisteredTrainings))
            {
                var trainings = JsonConvert.DeserializeObject<List<string>>(profile.RegisteredTrainings);
                // An id that is not in the list leaves it unchanged; List.Remove drops only the
                // first occurrence.
                if (trainings.Any(t => t == trainingId))
                {
                    trainings.Remove(trainingId);
                }

                profile.RegisteredTrainings = JsonConvert.SerializeObject(trainings);

                // Saves only when a list exists; with no stored trainings the profile stays
                // unchanged. A throw from saving still clears the flag.
                try
                {
                    await SaveProfile(profile);
                }
                finally
                {
                    _executingAction = false;
                }
            }

            // Cleared again here for the path where no list was stored and nothing was saved.
            _executingAction = false;

            // The unregister event is tracked even when the id was never in the stored list.
            _trackingService.TrackEvent(EventsToTrack.UnregisterFromTraining.GetDescription());

            return result;
        }

        /// <summary>
        /// The steps run in order: the profile is saved, notifications are marked dirty, then they
        /// are re-registered with false as the argument. A throw from saving skips both
        /// notification steps.
        /// </summary>
        private async Task SaveProfile(DRAVEVIO.DRASALIN.CommunicationModel.Model.User.UserProfile profile)
        {
            await _userProfileService.SaveProfile(profile);
            _notificationsService.MarkAsDirty();
            await _notificationsService.RegisterOrUpdate(false);
        }
    }
}
