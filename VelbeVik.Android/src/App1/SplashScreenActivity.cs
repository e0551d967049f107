/*
 * Launch activity that forwards to MainActivity. When the launching intent has an "xml" extra
 * whose type attribute parses as a NotificationType, it copies the type, title and message into
 * the new intent. It also passes on any data URI, such as a deep link or an opened PDF, then
 * starts MainActivity and finishes itself.
 */
using Android.App;
using Android.Content.PM;
using Android.Support.V4.Widget;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Java.Util.Concurrent;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.Xml.Linq;
using System.Linq;
using VelbeVik.Services.Notification;

namespace App1
{
    [Activity(
	Label = "VelbeVik",
	MainLauncher = true,
	NoHistory = true,
	Theme = "@style/Theme.Splash",
	Name = "com.dravevio.connect.SplashScreenActivity",
	ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	[IntentFilter(new[] { Intent.ActionView }, DataMimeType = "application/pdf", Categories = new[] { Intent.CategoryDefault })]
	[IntentFilter(new[] { Intent.ActionView}, Categories = new[] { Intent.ActionView, Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "com.dravevio.connect", DataHost = "login", DataPathPrefix = "/")]
	[IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.ActionView, Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "com.dravevio.connect", DataHost = "", DataPathPrefix = "/")]
	public class SplashScreenActivity : Activity
    {
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Intent intent = new Intent(this, typeof(MainActivity));

			// The extra's string form must be well-formed XML, or XElement.Parse throws before
			// MainActivity is started.
			if (this.Intent.Extras != null && this.Intent.Extras.ContainsKey("xml"))
			{
				//you have the xml in this variable
				XElement xml = XElement.Parse(this.Intent.Extras.Get("xml").ToString());
				string notificationType = string.Empty;
				if (xml.HasAttributes)
				{
					// A missing type attribute yields null, which the next check treats the same
					// as empty, so the notification extras are skipped.
					notificationType = xml.Attributes().FirstOrDefault(attribute => attribute.Name == "type")?.Value;
				}

				if (!string.IsNullOrEmpty(notificationType))
				{

					// Title and message may be null when those child elements are absent; they are
					// forwarded as null.
					string title = xml.Elements().FirstOrDefault(element => element.Name == "title")?.Value;
					string message = xml.Elements()?.FirstOrDefault(element => element.Name == "msg")?.Value;
					// Enum.TryParse also accepts numeric strings, so an unparseable type drops all
					// three extras while the launch still proceeds.
					if (Enum.TryParse(notificationType, out NotificationType notification))
					{
						// Storing ToString() rather than the raw attribute means a numeric type
						// that matches a defined member is forwarded as its name.
						intent.PutExtra("NotificationType", notification.ToString());
						intent.PutExtra("Title", title);
						intent.PutExtra("Message", message);
					}
				}
			}

			// Data from the PDF and deep-link intent filters is re-parsed and attached, so
			// MainActivity receives the same URI.
			if (!string.IsNullOrEmpty(Intent.DataString))
			{
				intent.SetData(Android.Net.Uri.Parse(Intent.DataString));
			}

			StartActivity(intent);
			// Finishing right after starting MainActivity keeps the splash off the back stack.
			Finish();
		}
    }
}
