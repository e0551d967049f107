/*
 * Defines a network exception that carries a reason code alongside its message, plus descriptor
 * objects that pair a reason with a user-facing message. ErrorSettings holds two ready-made
 * descriptors, one for a timeout and one for a missing connection. The descriptor-taking
 * constructors unpack them into the exception's Reason and its base message, and the other
 * constructors take the reason and message separately.
 */
using System;

namespace VelbeVik.Services.Network
{
    public static class ErrorSettings
    {
        public const string DEFAULT_ERROR_HEADER = "Error!";

        public static readonly NetworkExceptionReasonDesc TimeoutOccured = new NetworkExceptionReasonDesc(NetworkExceptionReason.Timeout, "Connection timed out. Please retry.");
        public static readonly NetworkExceptionReasonDesc NoInternetConnection = new NetworkExceptionReasonDesc(NetworkExceptionReason.NoInternetConnection, "No Internet Connection error!");
    }

    /// <summary>
    /// Reason has a protected setter, so after construction only this class or a subclass can
    /// change it.
    /// </summary>
    public class NetworkException : Exception
    {
        public NetworkExceptionReason Reason { get; protected set; }

        public NetworkException(NetworkExceptionReasonDesc reason)
            :base(reason.Message)
        {
            this.Reason = reason.Reason;
        }

        public NetworkException(NetworkExceptionReasonDesc reason, Exception innerException)
            :base(reason.Message, innerException)
        {
            this.Reason = reason.Reason;
        }

        public NetworkException(NetworkExceptionReason reason, string message)
            :base(message)
        {
            this.Reason = reason;
        }

        public NetworkException(NetworkExceptionReason reason, string message, Exception innerException)
            :base(message, innerException)
        {
            this.Reason = reason;
        }
    }

    /// <summary>
    /// A mutable reason and message pair. The parameterless constructor leaves both at their
    /// defaults, so set them before passing the object to a NetworkException constructor.
    /// </summary>
    public class NetworkExceptionReasonDesc
    {
        public NetworkExceptionReason Reason { get; set; }
        public string Message { get; set; }

        public NetworkExceptionReasonDesc()
        {
        }

        public NetworkExceptionReasonDesc(NetworkExceptionReason reason, string message)
        {
            this.Reason = reason;
            this.Message = message;
        }
    }
}
