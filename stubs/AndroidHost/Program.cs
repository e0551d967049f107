// Stand-in for the Android system that launches the app (launcher, intent resolution, activity lifecycle). It plays the
// system and no more: it points the app's data folders at one folder, starts the launcher activity (SplashScreenActivity,
// which hands on to VelbeVik.Android.MainActivity) with OnCreate, OnStart and OnResume on the main-thread loop of the
// stubs/Android looper, delivers the intent given on the command line as Android would (a data URI or a file to open
// through the splash screen's intent filters, extras such as a tapped notification to MainActivity: with the launch, or
// later through OnNewIntent), and prints each page that becomes the main page and each view that the navigator shows.
// It prints each dialog that comes on the screen ("dialog: title | message | [button] ..."); the user answers the one on
// top with a line on stdin, a button's text or its number (1 the first). A test answers through AndroidSystem.Dialogs and
// AlertDialog.Answer.
//
//   dotnet run --project stubs/AndroidHost -- [--data DIR] [--uri URI] [--file PATH] [--extra KEY=VALUE ...]
//                                             [--after SECONDS] [--seconds SECONDS]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Stubs.Android;
using VelbeVik.Android;
using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities.DataAccess;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AlertDialog = Android.App.AlertDialog;
using Application = Xamarin.Forms.Application;

namespace Stubs.AndroidHost
{
    public sealed class AndroidHost : IDisposable
    {
        private static AndroidHost _current;

        private NavigationTypeKey? _view;
        private bool _disposed;

        /// <summary>
        /// The app keeps its files, database and settings under dataDir (its HOME); null keeps the user's HOME.
        /// </summary>
        public AndroidHost(string dataDir, Action<string> output)
        {
            Output = output;
            Looper.PrepareMainLooper();
            // A start after another one in the same process (tests): the system stops the running
            // activity and lets its pending work finish first.
            _current?.Dispose();
            if (dataDir != null)
            {
                Directory.CreateDirectory(dataDir);
                Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(dataDir));
                foreach (string name in new[] { "XDG_DATA_HOME", "XDG_CONFIG_HOME", "XDG_DOCUMENTS_DIR" })
                {
                    Environment.SetEnvironmentVariable(name, null);
                }
                AndroidSystem.DataDir = Path.GetFullPath(dataDir);
            }
            // Android gives an installed app its folders; .NET names them only once they exist.
            string home = Environment.GetEnvironmentVariable("HOME");
            foreach (string folder in new[] { "Documents", ".config", Path.Combine(".local", "share") })
            {
                Directory.CreateDirectory(Path.Combine(home, folder));
            }
            _current = this;
            FormsAppCompatActivity.ApplicationLoaded += OnApplicationLoaded;
            AndroidSystem.DialogShown += OnDialogShown;
        }

        public Action<string> Output { get; }

        /// <summary>
        /// Raised as Dispose begins. The process of a test outlives the app's, and with it the app's threads: what would
        /// end with the app's process can be ended here.
        /// </summary>
        public static event Action ProcessEnding;

        /// <summary>
        /// The system stops the running activity and lets its pending work finish, as the end of its process would:
        /// a later start, or other code on the database, finds the database free; then the process ends (its activities
        /// and dialogs are gone, and a later start creates them anew).
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            ProcessEnding?.Invoke();
            AndroidSystem.Stop();
            Looper.MainLooper.RunUntilIdle(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5));
            var access = new DatabaseAccessProviderFactory().ClaimAccess();
            if (Looper.MainLooper.RunUntil(() => access.IsCompleted, TimeSpan.FromSeconds(60)))
            {
                access.Result.Release();
            }
            AndroidSystem.DialogShown -= OnDialogShown;
            AndroidSystem.EndProcess();
        }

        /// <summary>The page that is the main page now (the root of its navigation page).</summary>
        public Page MainPage { get; private set; }

        /// <summary>What the launcher sends: the main action to the splash screen.</summary>
        public static Intent LaunchIntent() => new Intent(global::Android.App.Application.Context, typeof(SplashScreenActivity)) { Action = Intent.ActionMain };

        /// <summary>
        /// The intent that the arguments describe, resolved as the manifest's filters do: a data URI or a file to open
        /// goes to the splash screen, extras alone (a notification's or download's pending intent) to MainActivity.
        /// </summary>
        public static Intent IntentFor(string uri, string file, IDictionary<string, string> extras)
        {
            Intent intent;
            if (file != null)
            {
                string path = Path.GetFullPath(file);
                string contentUri = "content://com.dravevio.connect.host/" + Uri.EscapeDataString(Path.GetFileName(path));
                ContentResolver.ContentFiles[contentUri] = path;
                var data = global::Android.Net.Uri.Parse(contentUri);
                intent = new Intent(global::Android.App.Application.Context, typeof(SplashScreenActivity)) { Action = Intent.ActionView };
                intent.SetDataAndType(data, new ContentResolver().GetType(data));
            }
            else if (uri != null)
            {
                intent = new Intent(global::Android.App.Application.Context, typeof(SplashScreenActivity)) { Action = Intent.ActionView };
                intent.SetData(global::Android.Net.Uri.Parse(uri));
            }
            else if (extras.Count > 0)
            {
                intent = new Intent(global::Android.App.Application.Context, typeof(MainActivity));
            }
            else
            {
                return null;
            }

            foreach (KeyValuePair<string, string> extra in extras)
            {
                intent.PutExtra(extra.Key, extra.Value);
            }
            return intent;
        }

        public void Start(Intent intent) => AndroidSystem.StartActivity(intent);

        /// <summary>Runs the main-thread loop until stop() is true or the timeout passes, printing what is shown.</summary>
        public bool RunUntil(Func<bool> stop, TimeSpan timeout) => Looper.MainLooper.RunUntil(() => { WatchNavigator(); return stop(); }, timeout);

        private void OnDialogShown(AlertDialog dialog) => Output("dialog: " + dialog);

        private void OnApplicationLoaded(Application application)
        {
            if (_current != this)
            {
                return;
            }
            application.PropertyChanged += (sender, e) =>
            {
                if (_current == this && e.PropertyName == nameof(Application.MainPage))
                {
                    MainPage = application.MainPage is NavigationPage navigationPage ? navigationPage.RootPage : application.MainPage;
                    Output("page: " + MainPage?.GetType().Name);
                }
            };
        }

        private void WatchNavigator()
        {
            // The navigator is asked only once it has set a page, as the platform would only see it then.
            if (MainPage == null)
            {
                return;
            }
            // A mode change may swap the root of the navigation page instead of the main page.
            Page page = Resolver.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage;
            if (page != null && page != MainPage)
            {
                MainPage = page;
                Output("page: " + page.GetType().Name);
            }
            NavigationTypeKey view = Resolver.Resolve<INavigator>().CurrentView;
            if (view != _view)
            {
                _view = view;
                Output("view: " + view);
            }
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null, uri = null, file = null;
            double after = -1, seconds = -1;
            var extras = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": data = value; i++; break;
                    case "--uri": uri = value; i++; break;
                    case "--file": file = value; i++; break;
                    case "--after": after = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture); i++; break;
                    case "--seconds": seconds = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture); i++; break;
                    case "--extra":
                        int equals = value?.IndexOf('=') ?? -1;
                        if (equals <= 0)
                        {
                            return Usage();
                        }
                        extras[value.Substring(0, equals)] = value.Substring(equals + 1);
                        i++;
                        break;
                    default:
                        return Usage();
                }
            }

            var host = new AndroidHost(data, Console.WriteLine);
            Intent intent = AndroidHost.IntentFor(uri, file, extras);
            bool quit = false;
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; quit = true; };
            var answers = new ConcurrentQueue<string>();
            new Thread(() =>
            {
                for (string line; (line = Console.ReadLine()) != null;)
                {
                    if (line.Trim().Length > 0)
                    {
                        answers.Enqueue(line.Trim());
                    }
                }
            }) { IsBackground = true }.Start();

            // Without --after the intent is the launch; with it, the app is launched and the intent comes later.
            host.Start(after < 0 && intent != null ? intent : AndroidHost.LaunchIntent());
            DateTime end = seconds < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddSeconds(seconds);
            if (after >= 0 && intent != null)
            {
                host.RunUntil(() => { Answer(answers); return quit; }, TimeSpan.FromSeconds(after));
                Console.WriteLine("intent: " + intent);
                host.Start(intent);
            }
            host.RunUntil(() => { Answer(answers); return quit || DateTime.UtcNow >= end || AndroidSystem.CurrentActivity is MainActivity main && main.IsFinishing; }, TimeSpan.FromDays(365));
            AndroidSystem.Stop();
            host.RunUntil(() => false, TimeSpan.FromMilliseconds(200));
            return 0;
        }

        /// <summary>The user taps a button of the dialog on top with the next line of stdin (the text or the number of the button).</summary>
        private static void Answer(ConcurrentQueue<string> answers)
        {
            AlertDialog dialog = AndroidSystem.Dialogs.LastOrDefault();
            if (dialog == null || !answers.TryDequeue(out string line))
            {
                return;
            }
            IReadOnlyList<string> buttons = dialog.Buttons;
            string button = int.TryParse(line, out int number) && number >= 1 && number <= buttons.Count ? buttons[number - 1] : line;
            if (!buttons.Contains(button))
            {
                Console.WriteLine("no button \"" + line + "\" in the dialog " + dialog);
                return;
            }
            Console.WriteLine("answer: " + button);
            dialog.Answer(button);
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: AndroidHost [--data DIR] [--uri URI] [--file PATH] [--extra KEY=VALUE ...] [--after SECONDS] [--seconds SECONDS]");
            return 2;
        }
    }
}
