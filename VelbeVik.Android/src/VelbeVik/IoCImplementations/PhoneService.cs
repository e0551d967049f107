/*
 * Opens the system dialer with a number prefilled, using the activity that was current when the
 * service was created. DialNumber does nothing when no app handles ACTION_DIAL.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Plugin.CurrentActivity;
using VelbeVik.Services.Phone;

namespace VelbeVik.IoCImplementations
{
    public class PhoneService : IPhoneService
    {
        readonly Activity _context = CrossCurrentActivity.Current.Activity;

        public void DialNumber(string number)
        {
            if (!CanDialNumber())
            {
                return;
            }
            var uri = Uri.Parse("tel:" + number);
            var intent = new Intent(Intent.ActionDial, uri);
            _context.StartActivity(intent);
        }

        public bool CanDialNumber()
        {
            // The query uses a bare dial intent and counts only handlers in the default category.
            return _context.PackageManager.QueryIntentActivities(new Intent(Intent.ActionDial), PackageInfoFlags.MatchDefaultOnly).Count > 0;
        }
    }
}
