/*
 * Enumerates MyLearning backend status codes; an unset value defaults to 0, which is UknownError,
 * and 1 is Ok.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public enum MyLearningBackendStatusCode
    {
        UknownError = 0,
        
        Ok = 1,
        UserNotFoundOnMyLearing = 2,
        UnableToRegister = 3,
        UnableToDeregister = 4,
        MyLearingServerError = 5,
    }
}
