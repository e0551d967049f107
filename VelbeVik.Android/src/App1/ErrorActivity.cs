/*
 * Shows a crash screen built entirely in code. It has a heading, two buttons, and a scrollable
 * view of the error text passed in the "exception" intent extra. One button emails that text
 * through a chooser and then finishes this activity. The other starts MainActivity without sending
 * anything.
 */
using Android.App;
using Android.OS;
using Android.Net;
using Android.Widget;
using Android.Content;
using Android.Views;
using System.Text;
using Android.Content.PM;

namespace App1
{
    /// <summary>
    /// Handling size and orientation changes here means rotation does not recreate the activity, so
    /// the view tree built in OnCreate stays as it is.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustPan, Label = "VelbeVik Error")]
    public class ErrorActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var layout = new LinearLayout(this)
            {
                Orientation = Orientation.Vertical,
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };

            // The root is set as the content view before it has children. Views added to it
            // afterwards still appear.
            SetContentView(layout);

            var scrollView = new ScrollView(this)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };

            var textView = new TextView(this)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 120),
                TextSize = 20,
                Text = "Something went wrong..."
            };

            var buttonsLayout = new LinearLayout(this)
            {
                Orientation = Orientation.Vertical
            };

            layout.AddView(textView);

            var sendDetailsToMe = new Button(this) { Text = "Send error details" };
            var buttonContinue = new Button(this) { Text = "Continue without sending error details" };

            // MainActivity is started without finishing this activity, so the error screen stays
            // on the back stack.
            buttonContinue.Click += (sender, args) =>
            {
                var intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
            };        

            StringBuilder logFile = new StringBuilder("See the attached log file: ");
            // If the extra is missing, GetStringExtra returns null and Append adds nothing, so
            // only the prefix is shown and sent.
            logFile.Append(Intent.GetStringExtra("exception"));
            var logFileContents = logFile.ToString();

            sendDetailsToMe.Click += (sender, args) =>
            {
                // The address, subject and body carrying the log text are set.
                var email = new Intent(Intent.ActionSendto, Uri.FromParts("mailto", "app.errors@mail.example", null));
                email.PutExtra(Intent.ExtraSubject, "VelbeVik - log file for DRAVEVIO Android App");
                email.PutExtra(Intent.ExtraText, logFileContents);
                // ActionSendto with a mailto URI limits the chooser to mail apps. Finish then
                // removes the error screen from the back stack.
                StartActivity(Intent.CreateChooser(email, "Send error details"));
                Finish();
            };

            buttonsLayout.AddView(sendDetailsToMe);
            buttonsLayout.AddView(buttonContinue);
            // The children are stacked in order: heading, buttons, then the scroll view holding
            // the full text.
            layout.AddView(buttonsLayout);
            var scrollableText = new TextView(this)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
                Text = logFileContents
            };
            scrollView.AddView(scrollableText);
            layout.AddView(scrollView);
        }
    }
}
