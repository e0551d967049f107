using System.Threading.Tasks;
using Android.Content;
using VelbeVik.Services.Utilities;
using Uri = Android.Net.Uri;

namespace VelbeVik.Android.IoCImplementations
{
    /// <summary>
    /// Opens the app's page in the store app, where the user can leave a review.
    /// </summary>
    public class StoreService : IStoreService
    {
        public Task GoToStoreReview()
        {
            var activity = Xamarin.Essentials.Platform.CurrentActivity;
            var intent = new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + activity.PackageName));
            intent.AddFlags(ActivityFlags.NewTask);
            activity.StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
