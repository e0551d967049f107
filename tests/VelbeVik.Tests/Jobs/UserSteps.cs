using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Stubs.Android;
using Stubs.AndroidHost;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Pages.Base;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.JobsSpecific;
using VelbeVik.SubViews.Hamburger;
using VelbeVik.SubViews.MyProfile;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.SubViews.Settings;
using VelbeVik.Tests.FirstRun;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ICurrentNavigablePageHolder = VelbeVik.Navigator.ICurrentNavigablePageHolder;
using INavigator = VelbeVik.Navigator.INavigator;

namespace VelbeVik.Tests.Jobs
{
    /// <summary>What a user does in the job tests: the menu, the browser's sign-in page, taps, dialogs; and what the backend kept.</summary>
    public static class UserSteps
    {
        /// <summary>Taps the menu item with the navigation key (or, for the items that carry none, the text) and waits for its screen.</summary>
        public static T OpenFromMenu<T>(this AndroidHost host, object keyOrText) where T : class
        {
            var item = Resolver.Resolve<HamburgerViewContext>().Sections.SelectMany(s => s.MenuItems)
                .Single(i => Equals(i.CommandParameter, keyOrText) || Equals(i.Text, keyOrText));
            item.Command.Execute(item.CommandParameter);
            return host.Shows<T>();
        }

        /// <summary>In My Selection, opened to add the items ticked on the screen that the user came from, picks the portfolio they go into.</summary>
        public static void AddToPortfolio(this AndroidHost host, string portfolio, object from)
        {
            var adding = host.Shows<MySelectionFilterViewModel>();
            adding.ShowItemCommand.Execute(adding.Items.Single(item => item.Text == portfolio));
            Assert.True(host.RunUntil(() => AppSession.BoundModel == from && !Resolver.Resolve<INavigator>().IsBusy, TimeSpan.FromSeconds(30)), "not back where the items were added");
        }

        /// <summary>Opens My Selection and in it the portfolio, once it lists count items; their titles.</summary>
        public static IEnumerable<string> PortfolioItems(this AndroidHost host, string portfolio, int count)
        {
            host.Wait(Resolver.Resolve<INavigator>().ShowView(NavigationTypeKey.MySelectionList));
            var mySelection = host.Shows<MySelectionFilterViewModel>();
            mySelection.ShowItemCommand.Execute(mySelection.Items.Single(item => item.Text == portfolio));
            Assert.True(host.RunUntil(() => (AppSession.BoundModel as PortfolioViewModel)?.Items.Count() == count && !Resolver.Resolve<INavigator>().IsBusy, TimeSpan.FromSeconds(30)), "the portfolio does not list its " + count + " items");
            return ((PortfolioViewModel)AppSession.BoundModel).Items.Select(item => item.Text);
        }

        /// <summary>Runs until the navigator is idle on a view bound to T; that view model.</summary>
        public static T Shows<T>(this AndroidHost host, int seconds = 30) where T : class
        {
            var navigator = Resolver.Resolve<INavigator>();
            Assert.True(host.RunUntil(() => AppSession.BoundModel is T && !navigator.IsBusy, TimeSpan.FromSeconds(seconds)), "no " + typeof(T).Name);
            return (T)AppSession.BoundModel;
        }

        /// <summary>
        /// Signs in from Settings: the login opens the backend's sign-in page in the browser, the user fills in its form,
        /// and the browser hands the callback to the app, which shows My Profile once the user's data is synchronised.
        /// </summary>
        public static MyProfileViewModel SignIn(this AndroidHost host, string user, string password)
        {
            var settings = host.OpenFromMenu<SettingsViewModel>(NavigationTypeKey.GoToSettings);
            Assert.True(host.RunUntil(() => settings.GoToLoginCommand.CanExecute(null), TimeSpan.FromSeconds(30)));
            string page = host.Browse(() => settings.GoToLoginCommand.Execute(null));
            Assert.StartsWith(AppSession.Backend.BaseUrl + "login_sts/start/", page);
            string callback = host.Wait(SignInPage(page, user, password));
            host.Start(AndroidHost.IntentFor(callback, null, new Dictionary<string, string>()));
            var profile = host.Shows<MyProfileViewModel>();
            Assert.True(host.RunUntil(() => !Resolver.Resolve<ILoginService>().IsSyncingUserData, TimeSpan.FromSeconds(30)), "the user's data was not synchronised");
            return profile;
        }

        /// <summary>The page's form filled in and sent as the browser does; the address it sends the browser on to.</summary>
        private static async Task<string> SignInPage(string page, string user, string password)
        {
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            string form = await http.GetStringAsync(page);
            var fields = new Dictionary<string, string>
            {
                ["redirect"] = Regex.Match(form, "name=\"redirect\" value=\"([^\"]*)\"").Groups[1].Value, ["username"] = user, ["password"] = password
            };
            var response = await http.PostAsync(new Uri(new Uri(page), Regex.Match(form, "action=\"([^\"]*)\"").Groups[1].Value), new FormUrlEncodedContent(fields));
            return response.Headers.Location.OriginalString;
        }

        /// <summary>The intents that the action hands to other apps (browser, mail, share), in order.</summary>
        public static List<Intent> Outgoing(this AndroidHost host, Action action, int count = 1)
        {
            var intents = new List<Intent>();
            Action<Intent> seen = intents.Add;
            AndroidSystem.ExternalIntent += seen;
            try
            {
                action();
                Assert.True(host.RunUntil(() => intents.Count >= count, TimeSpan.FromSeconds(30)), "no intent to another app");
            }
            finally
            {
                AndroidSystem.ExternalIntent -= seen;
            }
            return intents;
        }

        /// <summary>The address that the action opens in the browser.</summary>
        public static string Browse(this AndroidHost host, Action action) => host.Outgoing(action).Single().DataString;

        /// <summary>Waits for the dialog with the title (or message) and taps its button (the first when none is named).</summary>
        public static void Answer(this AndroidHost host, string text, string button = null)
        {
            Assert.True(host.RunUntil(() => AndroidSystem.Dialogs.Any(d => d.Title == text || d.Message == text), TimeSpan.FromSeconds(30)),
                "no dialog " + text + "; shown: " + string.Join("; ", AndroidSystem.Dialogs));
            AlertDialog dialog = AndroidSystem.Dialogs.Last(d => d.Title == text || d.Message == text);
            dialog.Answer(button ?? dialog.Buttons.First());
        }

        /// <summary>The content of the pop-out that the current page shows.</summary>
        public static T PopOut<T>(this AndroidHost host) where T : Element
        {
            var page = Resolver.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage;
            T found = null;
            Assert.True(host.RunUntil(() => (found = Find<T>(((PopOutLayout)page.Content).PopOutView)) != null, TimeSpan.FromSeconds(30)), "no pop-out " + typeof(T).Name);
            return found;
        }

        /// <summary>The first element of type T (that matches) in the element's tree.</summary>
        public static T Find<T>(Element element, Func<T, bool> match = null) where T : Element =>
            element == null ? null : element is T found && (match == null || match(found)) ? found
                : ((IElementController)element).LogicalChildren.Select(child => Find(child, match)).FirstOrDefault(c => c != null);

        /// <summary>A tap on the view: its tap gesture's command, as the platform runs it.</summary>
        public static void Tap(this View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().Command.Execute(null);

        /// <summary>What the backend kept of the posts to the address (a GET lists them).</summary>
        public static JsonArray Kept(this AndroidHost host, string path)
        {
            using var http = new HttpClient();
            return JsonNode.Parse(host.Wait(http.GetStringAsync(AppSession.Backend.BaseUrl + path))).AsArray();
        }
    }
}
