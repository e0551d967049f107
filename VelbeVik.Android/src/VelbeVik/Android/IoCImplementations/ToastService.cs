using Android.Widget;
using VelbeVik.Services.Utilities.Messaging;
using Xamarin.Forms;

namespace VelbeVik.Android.IoCImplementations
{
    /// <summary>
    /// Shows a short toast; toasts must be shown from the main thread.
    /// </summary>
    public class ToastService : IToastService
    {
        public void ShowToast(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
                Toast.MakeText(Xamarin.Essentials.Platform.AppContext, message, ToastLength.Short).Show());
        }
    }
}
