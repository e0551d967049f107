using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Stubs.Android;
using Stubs.AndroidHost;
using VelbeVik.Pages;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.Tests.FirstRun;
using VelbeVik.Utilities.Messaging.Templates;
using Xunit;
using INavigator = VelbeVik.Navigator.INavigator;

namespace VelbeVik.Tests.AndroidHead
{
    public class MainActivityTests
    {
        /// <summary>
        /// The sign-out callback (the app's address with no host) reaches the running activity, whose alert tells the
        /// user that the sign-out is done: the host prints it, and the user's tap on its button closes it.
        /// </summary>
        [Fact]
        public void TheSignOutCallbackToTheRunningAppShowsAnAlert_ThatTheUserAnswers()
        {
            var output = new List<string>();
            using var host = StartAtTheWelcomeStep(output.Add);
            Activity main = AndroidSystem.CurrentActivity;
            var message = new LogoutSuccessfulMessage();

            host.Start(AndroidHost.IntentFor("com.dravevio.connect:///", null, new Dictionary<string, string>()));
            Assert.True(host.RunUntil(() => AndroidSystem.Dialogs.Any(), TimeSpan.FromSeconds(30)), "no alert");
            AlertDialog alert = AndroidSystem.Dialogs.Single();
            Assert.Equal(message.Title, alert.Title);
            Assert.Equal(message.Body, alert.Message);
            Assert.Equal(new[] { message.OkButtonText }, alert.Buttons);
            Assert.Contains("dialog: " + alert, output);

            alert.Answer(message.OkButtonText);
            Assert.Empty(AndroidSystem.Dialogs);
            Assert.Same(main, AndroidSystem.CurrentActivity);
        }

        /// <summary>
        /// Signing in from the welcome step of the first run: the app opens the sign-in page in the browser, the user
        /// signs in there, and the browser hands the callback with the token to the splash screen; the running activity
        /// gets it (no second one starts), signs the user in and the welcome step goes on.
        /// </summary>
        [Fact]
        public void TheSignInCallbackToTheRunningAppSignsTheUserIn()
        {
            string browsed = null;
            Action<Intent> browser = intent => browsed = intent.DataString;
            AndroidSystem.ExternalIntent += browser;
            try
            {
                using var host = StartAtTheWelcomeStep(_ => { });
                string sources = "[{\"Key\":\"Global\",\"Value\":\"" + AppSession.Backend.BaseUrl + "\"}]";
                host.Wait(Task.Run(async () =>
                {
                    using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                    {
                        await new AppConfigRepository(uow).InsertOrReplace(new AppConfiguration { Id = AppConfigKey.ServerSourceList, Value = sources });
                    }
                }));
                // The app reads its server list at the start (before the test set it) and again when its settings change.
                Resolver.Resolve<IUrlGenerator>().UpdateBaseServerFromSettings();
                Activity main = AndroidSystem.CurrentActivity;

                ((WelcomeVelbeVikViewModel)AppSession.BoundModel).LoginCommand.Execute(null);
                Assert.True(host.RunUntil(() => browsed != null, TimeSpan.FromSeconds(30)), "the sign-in page was not opened");
                string callback = host.Wait(SignInInBrowser(browsed, "ben", "ben"));
                host.Start(AndroidHost.IntentFor(callback, null, new Dictionary<string, string>()));

                Assert.True(host.RunUntil(() => AppSession.BoundModel is LanguageAndCountryDownloadSelectorPageViewModel, TimeSpan.FromSeconds(30)), "the welcome step did not go on");
                Assert.Same(main, AndroidSystem.CurrentActivity);
                var authentication = Resolver.Resolve<IAuthenticationManager>();
                Assert.True(authentication.IsUserLoggedIn);
                Assert.False(authentication.IsInternalUserLoggedIn);
            }
            finally
            {
                AndroidSystem.ExternalIntent -= browser;
            }
        }

        /// <summary>The app started on a new store, at the welcome step of its first run.</summary>
        private static AndroidHost StartAtTheWelcomeStep(Action<string> output)
        {
            var host = new AndroidHost(AppSession.NewDataDir("welcome"), output);
            host.Start(AndroidHost.LaunchIntent());
            Assert.True(host.RunUntil(() => host.MainPage is InitialLoadPage && Resolver.Resolve<INavigator>() is var navigator
                && navigator.CurrentView == NavigationTypeKey.Instructions && !navigator.IsBusy, TimeSpan.FromSeconds(60)), "no welcome step");
            return host;
        }

        /// <summary>The sign-in page's form, filled in and sent; the address that it sends the browser to.</summary>
        private static async Task<string> SignInInBrowser(string page, string user, string password)
        {
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            string form = await http.GetStringAsync(page);
            var fields = new Dictionary<string, string>
            {
                ["redirect"] = Regex.Match(form, "name=\"redirect\" value=\"([^\"]*)\"").Groups[1].Value,
                ["username"] = user,
                ["password"] = password
            };
            HttpResponseMessage response = await http.PostAsync(new Uri(new Uri(page), Regex.Match(form, "action=\"([^\"]*)\"").Groups[1].Value), new FormUrlEncodedContent(fields));
            return response.Headers.Location.OriginalString;
        }
    }
}
