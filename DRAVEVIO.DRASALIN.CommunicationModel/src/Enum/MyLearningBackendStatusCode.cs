/*
 * Backend result codes; a default-initialized value is 0, the unknown-error code, and Success
 * aliases Ok as 1.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum MyLearningBackendStatusCode
    {
        UknownError = 0,
        Ok = 1,
        UserNotFoundOnMyLearing = 2,
        UnableToRegister = 3,
        UnableToDeregister = 4,
        MyLearingServerError = 5,
        Success = Ok
    }
}
