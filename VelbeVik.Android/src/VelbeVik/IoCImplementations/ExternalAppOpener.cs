/*
 * Hands URIs and files to other apps through Android intents. CanOpenUri asks the package manager
 * whether any activity resolves a view intent for the URI. OpenFile first checks that the file
 * exists and can be turned into a URI. It then either shares the file as a stream with its MIME
 * type, or views it through a content URI under this app's authority. Both go through a chooser
 * with read permission granted, and failures are shown as localized toasts. Every method returns
 * an already-completed task.
 */
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Widget;
using Java.IO;
using Plugin.CurrentActivity;

using VelbeVik.Services.Language;
using VelbeVik.Services.Share;
using File = Java.IO.File;
using Secure = Android.Provider.Settings.Secure;
using Android.Support.V4.Content;

namespace VelbeVik.IoCImplementations
{
    public class ExternalAppOpener : IExternalAppOpener
    {
        /// <summary>
        /// The content authority that ContentUri and the view-path URIs are built on.
        /// </summary>
        public static readonly string Authority = "com.dravevio.connect";
        public static readonly Uri ContentUri = Uri.Parse($"content://{Authority}");

        private const string _pathSeparator = "/";

        private readonly Activity _context = CrossCurrentActivity.Current.Activity;

       
        /// <summary>
        /// True when at least one activity matches with the default category; the check runs
        /// synchronously.
        /// </summary>
        public Task<bool> CanOpenUri(string scheme)
        {
            var uri = Uri.Parse(scheme);
            var intent = new Intent(Intent.ActionView, uri);
            // Verify it resolves
            return Task.FromResult(_context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly).Count > 0);      
        }

        public Task OpenFile(string filePath, string contentType, ActionType actionType)
        {
            // Open maps to a view intent and any other ActionType to send; menu holds the
            // localization key for the chooser title.
            string action = actionType == ActionType.Open ? Intent.ActionView : Intent.ActionSend;
            string menu = actionType == ActionType.Open ? "OpenFile" : "ShareFile";

            // Retrieve filepath and create file
            var file = new File(filePath);

            // A missing file ends the call with no message to the user.
            if (!file.Exists())
                return Task.FromResult(0);

            var uri = GetUriFromFile(file);

            // A null URI means GetUriFromFile failed; the toast includes the file's extension,
            // e.g. ".pdf".
            if (uri == null)
            {
                Toast.MakeText(_context, "ExternalOpener_CanNotAttachFile".Localize() + " " + System.IO.Path.GetExtension(filePath) + " " + "ExternalOpener_File".Localize(), ToastLength.Short).Show();
                return Task.FromResult(0);
            }

            var intent = new Intent(action);
            if (action == Intent.ActionSend)
            {
                // The subject is the text after the last '/', e.g. "docs/a.pdf" gives "a.pdf"; a
                // path with no '/' gives the whole path, since LastIndexOf returns -1.
                intent.PutExtra(Intent.ExtraSubject, filePath.Substring(filePath.LastIndexOf(_pathSeparator, System.StringComparison.Ordinal) + 1));
                intent.PutExtra(Intent.ExtraStream, uri);
         
                // The MIME type is asked of the content resolver for the provider URI.
                var type = CrossCurrentActivity.Current.Activity.ContentResolver.GetType(uri);
                intent.SetType(type);
            }
            else
            {
                // Viewing replaces the provider URI with the ContentUri string, a '/', then the
                // full file path, so an absolute path produces a double slash after the authority.
                uri = Uri.Parse(ContentUri + _pathSeparator + filePath);
                intent = new Intent(action, uri);
                intent.PutExtra(Intent.ExtraSubject, filePath.Substring(filePath.LastIndexOf(_pathSeparator, System.StringComparison.Ordinal) + 1));
            }

            // Read permission lets the receiving app open the content URI; NewTask is set because
            // the intent carries these flags into a task of its own.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.ClearWhenTaskReset);
            
            // Any exception from starting the chooser is reported to the user as no app being
            // available for that file type.
            try
            {
                _context.StartActivity(Intent.CreateChooser(intent, menu.Localize()));
                return Task.FromResult(0);
            }
            catch (System.Exception)
            {
                Toast.MakeText(_context, "ExternalOpener_NoAppAvailable".Localize() + " " + System.IO.Path.GetExtension(filePath) + " " + "ExternalOpener_File".Localize(), ToastLength.Short).Show();
                return Task.FromResult(0);
            }

        }

        /// <summary>
        /// Starts the view intent directly, without a chooser and without the exception handling
        /// OpenFile has.
        /// </summary>
        public Task OpenUri(string uri)
        {
            var parsedUri = Uri.Parse(uri);
            var intent = new Intent(Intent.ActionView, parsedUri);
            _context.StartActivity(intent);
            return Task.FromResult(0);
        }

        Uri GetUriFromFile(File file)
        {
            Uri uri = null;
            try
            {
                uri = ((int)Build.VERSION.SdkInt >= 21) ? 
                    FileProvider.GetUriForFile(_context, _context.PackageName + ".fileprovider", file) :
                               Uri.FromFile(file);
            }
            catch (System.Exception exception)
            {
                // Errors, for example a path outside the provider's configured folders, are logged
                // and leave the URI null.
                System.Console.WriteLine("ExternalAppOpener unable get uri from file: " + exception);
            }
            return uri;
        }
    }
}
