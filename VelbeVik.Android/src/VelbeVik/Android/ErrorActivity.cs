/*
 * Shows an error screen built in code: a header, two buttons and a scrollable text holding the
 * "exception" string from the starting intent. Send opens a chooser for an email that carries that
 * text, then finishes the activity. Continue starts MainActivity without finishing this one. The
 * activity handles orientation and screen-size changes itself, so a rotation does not recreate it
 * or rebuild the layout.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Net = Android.Net;

namespace VelbeVik.Android
{
    [Activity(Label = "VelbeVik Error", WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ErrorActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var myView = new LinearLayout(this) { Orientation = Orientation.Vertical, LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) };
            SetContentView(myView);

            var scroll = new ScrollView(this) { LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) };
            var header = new TextView(this) { LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 120), TextSize = 20, Text = "Something went wrong..."  };
            var innerView = new LinearLayout(this) { Orientation = Orientation.Vertical };
            myView.AddView(header);
            var sendBtn = new Button(this)  { Text = "Send error details" };
            var skipBtn = new Button(this) { Text = "Continue without sending error details" };

            skipBtn.Click += delegate
            {
                var intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
            };

            var sb = new StringBuilder("See the attached log file: ");
            // If there is no intent or no "exception" extra, appending null adds nothing, so the
            // text is only the prefix.
            sb.Append(Intent?.GetStringExtra("exception"));

            var logTxt = sb.ToString();
            

            sendBtn.Click += delegate
            {
                // ActionSendto with a mailto URI limits the chooser to email apps.
                var emailIntent = new Intent(Intent.ActionSendto, Net.Uri.FromParts("mailto", "error-reports@mail.example", null));
                emailIntent.PutExtra(Intent.ExtraSubject, "VelbeVik - log file for DRAVEVIO Android App");
                emailIntent.PutExtra(Intent.ExtraText, logTxt);
                StartActivity(Intent.CreateChooser(emailIntent, "Send error details"));
                // Finish runs right after the chooser starts, so leaving the mail app does not
                // return to this screen.
                this.Finish();
            };
            
            innerView.AddView(sendBtn);
            innerView.AddView(skipBtn);
            myView.AddView(innerView);

            // The same text is shown on screen and sent as the email body.
            var txtView = new TextView(this) { LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent), Text = logTxt  };
            scroll.AddView(txtView);
            myView.AddView(scroll);
        }
    }
}
