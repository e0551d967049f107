using System;

namespace DRAVEVIO.DRASALIN.Common.Exceptions
{
    /// <summary>
    /// The server gave no result for a training registration.
    /// </summary>
    public class NullTrainingRegistrationResultException : Exception
    {
        public NullTrainingRegistrationResultException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The server refused a training registration.
    /// </summary>
    public class TrainingRegistrationFailureException : Exception
    {
        public TrainingRegistrationFailureException(string message) : base(message)
        {
        }
    }
}
