/*
 * Tests check the trainings list view model against a temporary SQLite file, and the training
 * service against fakes. The view model is navigated to and then shown. The test waits on its
 * InitializeEnded event before it reads the offered languages and the filtered list. It then
 * changes TargetLanguage and ShowDistributorTrainingsOnly and checks the list after each change.
 * The service test makes the profile fake fail on its first two non-profile calls. This shows that
 * each failure surfaces as an IOException while a later registration still gets a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;
using VelbeVik.Navigator;
using VelbeVik.Services.Download;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Training;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Tests.Services;
using Xunit;

namespace VelbeVik.Tests.SubViews
{
    public class TrainingsTests
    {
        /// <summary>
        /// The trainings list (hamburger "learning center") loads the stored trainings when it appears, starts
        /// with the user's language, and filters by the chosen language and to distributor trainings.
        /// </summary>
        [Fact]
        public async Task TheListLoadsTheStoredTrainingsAndFiltersByLanguageAndDistributor()
        {
            var db = TestDatabase.Create(typeof(TrainingItem));
            // T_1 is English and tagged Distributor, T_2 is German, and T_3 is English without
            // tags.
            db.InsertAll(new[]
            {
                new TrainingItem { ConnectTrainingId = "T_1", LanguageCode = "en", Title = "Basics", Tags = "Distributor" },
                new TrainingItem { ConnectTrainingId = "T_2", LanguageCode = "de", Title = "Grundlagen" },
                new TrainingItem { ConnectTrainingId = "T_3", LanguageCode = "en", Title = "Advanced" }
            });
            var factory = new TrainingViewItemFactory(Fake<ITrainingService>.Of((m, a) => new List<string>()),
                Fake<IPopupManager>.Of((m, a) => null), Fake<INavigator>.Of((m, a) => null), Fake<ITrackingService>.Of((m, a) => null));
            // The settings fake answers "en" to every call, which gives the list its starting
            // language. The profile fake answers false.
            var viewModel = new TrainingsViewModel(factory, Fake<IUserCurrentSettings>.Of((m, a) => "en"),
                Fake<IUserProfileService>.Of((m, a) => false), TestDatabase.Factory(db), Fake<IPopupManager>.Of((m, a) => null));
            var loaded = new ManualResetEventSlim();
            // The handler is attached before navigation so that a load that ends quickly still
            // sets the event.
            viewModel.InitializeEnded += (s, e) => loaded.Set();

            await viewModel.OnNavigatedTo(null);
            viewModel.OnViewAppearing();

            // The 30-second bound makes a load that never ends fail instead of hanging the test.
            Assert.True(loaded.Wait(TimeSpan.FromSeconds(30)), "the trainings were not loaded");
            // Both stored languages are offered even though the list starts in English. The keys
            // are sorted because the group order is not what is being tested.
            Assert.Equal(new[] { "de", "en" }, viewModel.AvailableLanguages.Select(g => g.Key).OrderBy(k => k));
            Assert.Equal(new[] { "T_1", "T_3" }, viewModel.Trainings.Select(t => t.ElementId));
            viewModel.TargetLanguage = "de";
            // The assertion right after the setter shows that changing the language refilters the
            // list at once.
            Assert.Equal(new[] { "T_2" }, viewModel.Trainings.Select(t => t.ElementId));
            viewModel.TargetLanguage = "en";
            viewModel.ShowDistributorTrainingsOnly = true;
            // T_3 shares the language but has no Distributor tag, so only T_1 remains.
            Assert.Equal(new[] { "T_1" }, viewModel.Trainings.Select(t => t.ElementId));
        }

        /// <summary>
        /// A registration and a deregistration whose profile save fails (a full disk) leave the service free: the next
        /// registration reaches the backend.
        /// </summary>
        [Fact]
        public async Task AFailedProfileSaveLeavesTheTrainingServiceFree()
        {
            var profile = new UserProfile();
            // Each call to the profile fake other than GetCurrentProfile counts here. Calls made
            // while the count is 0 or 1 get a faulted task, and every call after those completes.
            var failedSaves = 0;
            var service = new TrainingService(
                Fake<IDownloadService>.Of((m, a) => Task.FromResult(new TrainingRegistration { StatusCode = 1 })),
                Fake<IUrlGenerator>.Of((m, a) => "trainings/" + a[0]),
                Fake<IUserProfileService>.Of((m, a) => m == nameof(IUserProfileService.GetCurrentProfile) ? profile
                    : failedSaves++ < 2 ? Task.FromException(new System.IO.IOException("disk full")) : Task.CompletedTask),
                Fake<INotificationServiceProxy>.Of((m, a) => Task.CompletedTask),
                Fake<ITrackingService>.Of((m, a) => null));

            await Assert.ThrowsAsync<System.IO.IOException>(() => service.RegisterToTraining("T_1"));
            await Assert.ThrowsAsync<System.IO.IOException>(() => service.UnregisterFromTraining("T_1"));
            // By now the count has reached 2, so saving succeeds. A non-null result shows that the
            // two earlier failures left the service able to register again.
            Assert.NotNull(await service.RegisterToTraining("T_1"));
        }
    }
}
