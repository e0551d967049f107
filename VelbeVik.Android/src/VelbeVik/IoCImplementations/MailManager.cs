/*
 * Opens a mail composer through an ACTION_SEND intent of type message/rfc822. It fills in the
 * recipients, the cc list when it is non-empty, the subject, and a plain-text body.
 * IsHtmlSupported reports false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using VelbeVik.Services.Mail;
using Plugin.CurrentActivity;


namespace VelbeVik.IoCImplementations
{
    public class MailManager : IMailManager
    {
        /// <summary>
        /// The activity is captured when the instance is created, so later calls use that activity
        /// even if another has become current.
        /// </summary>
        readonly Activity _context = CrossCurrentActivity.Current.Activity;

        public bool IsHtmlSupported { get { return false; } }
        public Task<bool> ComposeMail(string[] recipients, string[] cc, string subject, string messagebody = null, Action<bool> completed = null)
        {
            var email = new Intent(Intent.ActionSend);

            if (recipients != null)
            {
                email.PutExtra(Intent.ExtraEmail, recipients);
            }

            if (cc != null && cc.Any())
            {
                email.PutExtra(Intent.ExtraCc, cc);
            }

            email.PutExtra(Intent.ExtraSubject, subject);
            email.PutExtra(Intent.ExtraText, messagebody);
            email.SetType("message/rfc822");

            _context.StartActivity(email);

            // The result is true as soon as the composer is started. It says nothing about whether
            // mail was sent.
            return Task.FromResult(true);
        }
    }
}
