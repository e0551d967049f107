/*
 * Forwards every launch to MainActivity, copying notification fields from an "xml" extra and any
 * data URI from the incoming intent onto a new MainActivity intent, then finishing itself. The XML
 * is read only when its "type" attribute parses as a NotificationType, and its product elements
 * are sent on as one JSON string extra.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using VelbeVik.Services.Notification;
using System;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications;

namespace VelbeVik.Android
{
    /// <summary>
    /// Launcher and handler for opened PDFs and com.dravevio.connect deep links. NoHistory keeps it
    /// off the back stack, so pressing Back from MainActivity never returns here.
    /// </summary>
    [Activity(Label = "VelbeVik", NoHistory = true, Name = "com.dravevio.connect.SplashScreenActivity", MainLauncher = true,
        Theme = "@style/LaunchTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [IntentFilter(new[] { Intent.ActionView},
        Categories = new[] { Intent.CategoryDefault },
        DataMimeType = "application/pdf")]
    [IntentFilter(new [] { Intent.ActionView },
        Categories = new[] {Intent.ActionView, Intent.CategoryDefault, Intent.CategoryBrowsable},
        DataScheme = "com.dravevio.connect",
        DataHost = "login",
        DataPathPrefix = "/")]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.ActionView, Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "com.dravevio.connect",
        DataHost = "",
        DataPathPrefix = "/")]

    public class SplashScreenActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Intent mainActivityIntent = new Intent(this, typeof(MainActivity));

            // Checking Extras for null first lets a plain launch with no extras go straight to the
            // data URI step.
            if (Intent?.Extras != null && Intent.Extras.ContainsKey("xml"))
            {
                Java.Lang.Object xmlObject = Intent.Extras.Get("xml");
                if (xmlObject != null)
                {
                    // The extra's ToString text must be a single well-formed XML element.
                    XElement xmlElement = XElement.Parse(xmlObject.ToString());

                    string type = string.Empty;

                    if (xmlElement.HasAttributes)
                    {
                        // A missing "type" attribute leaves type null, and the IsNullOrEmpty check
                        // below then skips all notification handling.
                        type = xmlElement.Attributes().FirstOrDefault(attribute => attribute.Name == "type")?.Value;
                    }

                    if (!string.IsNullOrEmpty(type))
                    {
                        string title = xmlElement.Elements().FirstOrDefault(element => element.Name == "title")?.Value;

                        string message = xmlElement.Elements().FirstOrDefault(element => element.Name == "msg")?.Value;

                        string urlTitle = xmlElement.Elements().FirstOrDefault(element => element.Name == "urlTitle")?.Value;

                        string urlLink = xmlElement.Elements().FirstOrDefault(element => element.Name == "urlLink")?.Value;

                        // Every product element under any "products" child is included. A product
                        // with only a cid becomes Name null and IsPisProduct false, because
                        // Convert.ToBoolean(null) returns false. The query is lazy and runs when
                        // SerializeObject enumerates it.
                        var products = xmlElement.Elements("products").Descendants("product").Select(item => new MassNotificationsProduct
                        {
                            CID = item.Element("cid")?.Value,
                            Name = item.Element("name")?.Value,
                            IsPisProduct = Convert.ToBoolean(item.Element("isPisProduct")?.Value)
                        });

                        string structuredProducts = JsonConvert.SerializeObject(products);

                        // Enum.TryParse is case-sensitive here and also accepts numeric text such
                        // as "2". If it fails, none of the parsed fields are forwarded. ToString
                        // puts the value back in the enum's own name form.
                        if (Enum.TryParse(type, out NotificationType notificationType))
                        {
                            mainActivityIntent.PutExtra("NotificationType", notificationType.ToString());
                            mainActivityIntent.PutExtra("Title", title);
                            mainActivityIntent.PutExtra("Message", message);
                            mainActivityIntent.PutExtra("UrlTitle", urlTitle);
                            mainActivityIntent.PutExtra("UrlLink", urlLink);
                            mainActivityIntent.PutExtra("Products", structuredProducts);
                        }
                    }
                }
            }

            // A PDF or deep-link URI is copied as is, so MainActivity receives the same data this
            // activity was opened with.
            if (!string.IsNullOrEmpty(Intent?.DataString))
            {
                mainActivityIntent.SetData(global::Android.Net.Uri.Parse(Intent.DataString));
            }

            StartActivity(mainActivityIntent);
            Finish();
        }
    }
}
