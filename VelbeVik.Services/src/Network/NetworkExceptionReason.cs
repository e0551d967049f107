/*
 * Three categories for a network failure: a general error, a timeout, or no internet connection.
 */
namespace VelbeVik.Services.Network
{
    public enum NetworkExceptionReason
    {
        GeneralNetworkError,
        Timeout,
        NoInternetConnection
    }
}
