/*
 * Shows a message as a toast; the call is not awaitable.
 */
namespace VelbeVik.Services.Utilities.Messaging
{
    public interface IToastService
    {
        void ShowToast(string message);
    }
}
