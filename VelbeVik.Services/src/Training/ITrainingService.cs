/*
 * Training registration: a synchronous list of the user's training strings, plus awaitable
 * register and unregister calls by training id that each return a TrainingRegistration.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.Training
{
    public interface ITrainingService
    {
        IList<string> GetUserTraining();

        Task<TrainingRegistration> RegisterToTraining(string trainingId);

        Task<TrainingRegistration> UnregisterFromTraining(string trainingId);

    }
}
