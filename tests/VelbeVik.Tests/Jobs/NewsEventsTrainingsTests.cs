using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Firebase.Messaging;
using Newtonsoft.Json;
using Stubs.Android;
using Stubs.AndroidHost;
using VelbeVik.Android.NativeServices;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.WebinarsAndCaseStudy;
using VelbeVik.Controls.PopOutMenu;
using VelbeVik.Navigator;
using VelbeVik.Pages.Base;
using VelbeVik.Pages.Browser;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Training;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.SubViews.AdHocEvent.ViewModels;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.Events;
using VelbeVik.SubViews.Hamburger;
using VelbeVik.SubViews.News;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.SubViews.Trainings;
using VelbeVik.SubViews.WebinarsAndCaseStudy;
using VelbeVik.Tests.FirstRun;
using Xamarin.Forms;
using Xunit;
using static VelbeVik.SubViews.StickyHeader.StickyHeaderViewModelBase;
using Application = Android.App.Application;

namespace VelbeVik.Tests.Jobs
{
    /// <summary>
    /// From the dashboard of the first run's store (GB, English) against the backend's data: news, notifications,
    /// events, the ad-hoc event, trainings, webinars and case studies.
    /// </summary>
    public class NewsEventsTrainingsTests
    {
        private static ModePage Page => (ModePage)Resolver.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage;

        /// <summary>The view model of the sticky header's content pane.</summary>
        private static object Pane => ((IStickyHeaderContainer)Page.CurrentView).CurrentView?.BindingContext;

        private static void Menu(AndroidHost host, NavigationTypeKey key)
        {
            var item = Resolver.Resolve<HamburgerViewContext>().Sections.SelectMany(s => s.MenuItems).Single(i => Equals(i.CommandParameter, key));
            item.Command.Execute(item.CommandParameter);
            Assert.True(host.RunUntil(() => !Resolver.Resolve<INavigator>().IsBusy && Resolver.Resolve<INavigator>().CurrentView != NavigationTypeKey.Dashboard, TimeSpan.FromSeconds(30)), "no screen for " + key);
        }

        /// <summary>Taps a section of the sticky header (multiselection: the tapped one alone) and waits for its pane.</summary>
        private static T Tap<T>(AndroidHost host, StickyHeaderViewModelBase header, string key)
        {
            var section = header.Sections.Single(s => s.Element.ContentItem.Key == key);
            header.SelectedSection = section;
            header.SelectedSections = new List<Section> { section };
            header.ShowSecondLevelCommand.Execute(null);
            Assert.True(host.RunUntil(() => Pane is T && !header.IsNavigationBusy, TimeSpan.FromSeconds(30)), "no pane for " + key);
            return (T)Pane;
        }

        /// <summary>
        /// "More news" on the dashboard opens the news screen with one section per category of the backend's news (local
        /// last); a category lists its articles, newest first; an article opens with its paragraphs (the app measures the
        /// placeholder image that it ships), and its video, whose thumbnail is not stored, shows the placeholder.
        /// </summary>
        [Fact]
        public void NewsListsTheCategoriesAndOpensAnArticle()
        {
            using var host = AppSession.Start();
            ((StandardDashboardViewModel)AppSession.BoundModel).ShowMoreNewsCommand.Execute(null);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is NewsOverviewViewModel && !Resolver.Resolve<INavigator>().IsBusy, TimeSpan.FromSeconds(30)), "no news");
            var news = (NewsOverviewViewModel)AppSession.BoundModel;
            Assert.Equal(new[] { "GLOBAL", "LOCAL" }, news.Sections.Select(s => s.Element.ContentItem.Key));

            var list = Tap<NewsOverviewListViewModel>(host, news, "GLOBAL");
            Assert.True(host.RunUntil(() => list.NewsInfo?.Any() == true, TimeSpan.FromSeconds(30)), "no articles");
            Assert.Equal(new[] { "2026/003", "2026/001" }, list.NewsInfo.Select(n => n.Item.NewsId));

            var article = list.NewsInfo.Last();
            article.Command.Execute(article.Item);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is NewsItemViewModel { NewsVideosImagesSizes: not null } && !Resolver.Resolve<INavigator>().IsBusy, TimeSpan.FromSeconds(30)), "no article");
            var opened = (NewsItemViewModel)AppSession.BoundModel;
            Assert.Equal("New catalogue", opened.Title);
            Assert.Equal(new[] { "The 2027 catalogue is available.", "Order printed copies from your sales contact." }, opened.Paragraphs.Single().Content);
            // the shown article lays its paragraphs out as labels (the host lays out nothing: a measure does), the first one too
            var shown = (NewsItemContainer)((ScrollView)Page.CurrentView.Content).Content;
            shown.GoodMeasure(360, double.PositiveInfinity);
            Assert.Contains("The 2027 catalogue is available.", shown.Children.OfType<ExtendedLabel>().Select(l => l.Text));
            Assert.Equal("VelbeVik.Resources.news_video_placeholder.jpg", opened.VideoLinks.Single().Id);
            Assert.Contains(opened.VideoLinks.Single().Id, opened.NewsVideosImagesSizes.Keys);
        }

        /// <summary>
        /// The menu's Notifications opens the inbox with the "new" section and one per notification category of the
        /// backend's news; a category lists its notification. A tapped push (a mass notification's extras, delivered to the
        /// running app) pops out with its title, message and link. A push that arrives (Firebase's, Pushy's) is posted to the
        /// system's shade under its id and pops out; two Pushy pushes both stay in the shade.
        /// </summary>
        [Fact]
        public void NotificationsListTheInboxAndAPushPopsOut()
        {
            using var host = AppSession.Start();
            Menu(host, NavigationTypeKey.GoToLibrary);
            var inbox = (NewsNotificationsOverviewViewModel)AppSession.BoundModel;
            Assert.Equal(new[] { "NEW&^@", "NEWSOVERVIEW_MARKETINFO", "NEWSOVERVIEW_SALESTOOLS" }, inbox.Sections.Select(s => s.Element.ContentItem.Key));

            var list = Tap<NewsNotificationsOverviewListViewModel>(host, inbox, "NEWSOVERVIEW_MARKETINFO");
            Assert.Equal(new[] { "2026/N02" }, list.NewsInfo.Select(n => n.Item.NewsId));

            host.Start(AndroidHost.IntentFor(null, null, new Dictionary<string, string>
            {
                ["NotificationType"] = "MassNotification", ["Title"] = "Price update", ["Message"] = "New prices from January.",
                ["UrlTitle"] = "Price list", ["UrlLink"] = "https://news.example/prices"
            }));
            Assert.True(host.RunUntil(() => (Page.Content as PopOutLayout)?.PopOutView?.BindingContext is NotificationPopOutContext, TimeSpan.FromSeconds(30)), "no pop-out");
            var popOut = (NotificationPopOutContext)((PopOutLayout)Page.Content).PopOutView.BindingContext;
            Assert.Equal(("Price update", "New prices from January.", "Price list", "https://news.example/prices"), (popOut.Title, popOut.Message, popOut.UrlTitle, popOut.UrlLink));

            string Push(int id, string title) => $"<n type=\"MassNotification\"><id>{id}</id><title>{title}</title><msg>Now in stock.</msg></n>";
            bool PopsOut(string title) => host.RunUntil(() => (Page.Content as PopOutLayout)?.PopOutView?.BindingContext is NotificationPopOutContext { Title: var shown } && shown == title, TimeSpan.FromSeconds(30));
            var shade = ((NotificationManager)Application.Context.GetSystemService(Context.NotificationService)).Active;
            new ConnectFirebaseMessagingService().OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["xml"] = Push(7, "Pump A") }));
            Assert.True(PopsOut("Pump A"), "no pop-out for the Firebase push");
            Assert.Equal("Pump A: Now in stock.", shade.GetValueOrDefault(7)?.ToString());
            new PushyReceiver().OnReceive(Application.Context, new Intent("pushy.me").PutExtra("xml", Push(8, "Pump B")));
            new PushyReceiver().OnReceive(Application.Context, new Intent("pushy.me").PutExtra("xml", Push(9, "Pump C")));
            Assert.True(PopsOut("Pump C"), "no pop-out for the Pushy push");
            Assert.Equal(new[] { "Pump B: Now in stock.", "Pump C: Now in stock." }, new[] { 8, 9 }.Select(id => shade.GetValueOrDefault(id)?.ToString()));
        }

        /// <summary>
        /// The menu's Events lists the backend's events of the user's country (GB) by start date, offers every
        /// country of the events, and filters by another; the event with no country (the online launch) is in no
        /// country's list, and the screen opens with it. An event's details add it to the device calendar (the calendar
        /// app gets an insert intent with the event's name and times). The screen opens while another write holds the
        /// database (an update check's, a push token's): its own write waits for it, and leaves the database free after.
        /// </summary>
        [Fact]
        public void EventsListTheCountrysEventsAndAddOneToTheCalendar()
        {
            using var host = AppSession.Start();
            IAccessLock otherWrite = host.Wait(new DatabaseAccessProviderFactory().ClaimAccess());
            Menu(host, NavigationTypeKey.GoToNews);
            otherWrite.Release();
            host.Wait(new DatabaseAccessProviderFactory().ClaimAccess()).Release();
            var events = (EventsViewModel)AppSession.BoundModel;
            Assert.Equal(new[] { "DE", "GB" }, events.AvailableCountries.Values.OrderBy(c => c));
            Assert.Equal("GB", events.AvailableCountries[events.UserCountry]);
            Assert.Equal(new[] { "Installer day", "Water industry forum" }, events.Events.Select(e => e.Item.Name));
            events.TargetCountry = events.AvailableCountries.Single(c => c.Value == "DE").Key;
            Assert.Equal(new[] { "Trade fair", "Water industry forum" }, events.Events.Select(e => e.Item.Name));

            events.ShowEventCommand.Execute(events.Events[0].Item);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is EventDetailsViewModel && !Resolver.Resolve<INavigator>().IsBusy, TimeSpan.FromSeconds(30)), "no event details");
            var details = (EventDetailsViewModel)AppSession.BoundModel;
            Assert.Equal("Fairground, hall 11, Messegelaende, Hannover, Lower Saxony, Germany", details.Location);
            var calendar = OtherApp(host, () => details.AddToCalendarCommand.Execute(null));
            Assert.Equal(Intent.ActionInsert, calendar.Action);
            Assert.Equal("Trade fair", calendar.GetStringExtra("title"));
            Assert.Equal(new DateTimeOffset(2027, 3, 1, 9, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds().ToString(), calendar.Extras.Get("beginTime").ToString());
        }

        /// <summary>
        /// The menu's entry of the backend's event for GB (its title) opens the event with its three tabs; the products
        /// tab holds the promoted products, the highlights tab lists each category followed by its highlights in their
        /// order, and a highlight's "read the full story" opens its address in the browser.
        /// </summary>
        [Fact]
        public void TheAdHocEventListsItsTabsAndOpensAHighlight()
        {
            using var host = AppSession.Start();
            Assert.Contains(Resolver.Resolve<HamburgerViewContext>().Sections.SelectMany(s => s.MenuItems), i => i.Text == "Open house");
            Menu(host, NavigationTypeKey.GoToAHEventBrowser);
            var ahEvent = (AdHocEventViewModel)AppSession.BoundModel;
            Assert.Equal(new[] { "Overview", "Highlights", "Products" }, ahEvent.Sections.Select(s => s.Title));
            Assert.Equal(new[] { "9AAC100109C", "PF-1" }, ahEvent.Sections[2].Element.SubItems.Select(e => e.ContentKey));
            // a refresh of the views (as a sign-in does) rebuilds the event's pane, not the news overview
            var pane = Pane;
            Resolver.Resolve<INavigator>().RefreshAllViews();
            Assert.True(host.RunUntil(() => Pane != pane, TimeSpan.FromSeconds(30)), "the pane is not rebuilt");
            Assert.IsType<AdHocEventContentViewModel>(Pane);

            var highlights = Tap<AdHocHighlightsViewModel>(host, ahEvent, "ahHighlights");
            Assert.True(host.RunUntil(() => highlights.GetHighlightsItemsSource().Any(), TimeSpan.FromSeconds(30)), "no highlights");
            Assert.Equal(new[] { "Talks", "Welcome", "Keynote", "Lab tours", "Test lab" }, highlights.GetHighlightsItemsSource().Select(h => h.Title));

            highlights.GetHighlightsItemsSource().Single(h => h.Title == "Keynote").Command.Execute(null);
            Assert.True(host.RunUntil(() => Page.Navigation.ModalStack.LastOrDefault()?.BindingContext is BrowserPageViewModel { Address: not null }, TimeSpan.FromSeconds(30)), "no browser");
            Assert.Equal("https://events.example/keynote", ((BrowserPageViewModel)Page.Navigation.ModalStack.Last().BindingContext).Address);
            host.Wait(Resolver.Resolve<INavigator>().CloseModal());
        }

        /// <summary>
        /// The dashboard's training banner lists the upcoming trainings; "more" opens the learning center with the
        /// trainings in the user's language. A training's details (a modal) show its session's start and end and its prerequisites; Register reaches the
        /// backend, which keeps the registration, the user's profile holds it and, once the user has read the alert, the
        /// button offers Unregister, also when the learning center is opened again; Unregister takes it back at the backend.
        /// A double tap on Register gives one success alert: the second tap, while the first is on its way, is told it failed.
        /// </summary>
        [Fact]
        public void TrainingsListAndRegisterAndDeregisterAtTheBackend()
        {
            using var host = AppSession.Start();
            var navigator = Resolver.Resolve<INavigator>();
            Assert.Equal(new[] { "T-1", "T-3", "T-2" }, ((StandardDashboardViewModel)AppSession.BoundModel).TrainingViewContext.Trainings.Select(t => t.ElementId));

            TrainingViewItem Open()
            {
                ((StandardDashboardViewModel)AppSession.BoundModel).TrainingViewContext.ShowTrainingsCommand.Execute(null);
                Assert.True(host.RunUntil(() => AppSession.BoundModel is TrainingsViewModel { Trainings.Count: > 0 } && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no trainings");
                var trainings = (TrainingsViewModel)AppSession.BoundModel;
                Assert.Equal(new[] { "T-1", "T-2" }, trainings.Trainings.Select(t => t.ElementId));
                trainings.Trainings[1].ShowEventCommand.Execute(null);
                Assert.True(host.RunUntil(() => navigator.IsInModal && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no training details");
                var details = (TrainingDetailsViewModel)((ModePage)Page.Navigation.ModalStack.Last()).CurrentView.BindingContext;
                Assert.Equal(new[] { "Electrical installation licence", "Safety training" }, details.Prerequisites);
                return details.TrainingViewItem;
            }
            // OK on the alert that tells the outcome of a tap, once the tap is done
            void Answer(Task tapped, string outcome)
            {
                Assert.True(host.RunUntil(() => AndroidSystem.Dialogs.Any(d => d.Message == outcome.Localize()), TimeSpan.FromSeconds(30)), "no alert " + outcome);
                AndroidSystem.Dialogs.Single(d => d.Message == outcome.Localize()).Answer("OK");
                host.Wait(tapped);
            }
            void Press(TrainingViewItem training, string outcome) => Answer(training.TrainingButtonRegistrationAction(), outcome);

            var t2 = Open();
            Assert.Equal((new DateTime(2027, 3, 8, 13, 0, 0), new DateTime(2027, 3, 8, 16, 0, 0)), (t2.StartDate, t2.EndDate));
            Assert.False(t2.IsUserRegistered);
            // a double tap: the second tap comes while the first one's registration is on its way
            var first = t2.TrainingButtonRegistrationAction();
            Press(t2, "Trainings_RegisterError");
            Answer(first, "Trainings_RegisterSuccessAndEmailSent");
            Assert.True(t2.IsUserRegistered);
            Assert.Contains("T-2", Registrations());
            Assert.Contains("T-2", Resolver.Resolve<ITrainingService>().GetUserTraining());

            host.Wait(navigator.CloseModal());
            host.Wait(navigator.GoBackToTheDashboard());
            Assert.True(host.RunUntil(() => AppSession.BoundModel is StandardDashboardViewModel && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no dashboard");
            t2 = Open();
            Assert.True(t2.IsUserRegistered);
            Press(t2, "Trainings_UnregisterSuccess");
            Assert.False(t2.IsUserRegistered);
            Assert.DoesNotContain("T-2", Registrations());
            Assert.DoesNotContain("T-2", Resolver.Resolve<ITrainingService>().GetUserTraining());
        }

        /// <summary>
        /// The menu's Webinars and case studies offers both lists. Webinars list the backend's two, filter by segment,
        /// and a tapped webinar opens its address outside the app; case studies list the backend's two and filter to the
        /// digital solutions and by industry.
        /// </summary>
        [Fact]
        public void WebinarsAndCaseStudiesListFilterAndOpen()
        {
            using var host = AppSession.Start();
            var navigator = Resolver.Resolve<INavigator>();
            Menu(host, NavigationTypeKey.GoToEbDownloadSelection);
            var menu = (WebinarsAndCaseStudyViewModel)AppSession.BoundModel;
            T Show<T>(string key)
            {
                menu.ShowCommand.Execute(new WebinarsAndCaseStudyButtonStackItem { ContentItem = menu.Items.Single(i => i.ContentKey == key).ContentItem });
                Assert.True(host.RunUntil(() => AppSession.BoundModel is T && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no " + key);
                return (T)AppSession.BoundModel;
            }

            var webinars = Show<WebinarViewModel>("Webinar");
            Assert.Equal(new[] { "Intro webinar", "Wasser und Antriebe" }, webinars.WebinarViewItems.Select(w => w.Item.Title));
            Assert.Equal(new[] { "Buildings", "Water" }, webinars.WebinarPresentation.Segments);
            webinars.FirstPickerSelectedIndex = 1;
            Assert.Equal(new[] { "Wasser und Antriebe" }, webinars.WebinarViewItems.Select(w => w.Item.Title));
            var browser = OtherApp(host, () => webinars.WebinarViewItems.Single().ShowCommand.Execute(null));
            Assert.Equal(Intent.ActionView, browser.Action);
            Assert.StartsWith("https://webinars.example/2?utm_source=", browser.DataString);

            host.Wait(navigator.NavigateBack());
            Assert.True(host.RunUntil(() => AppSession.BoundModel == menu && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no way back");
            var caseStudies = Show<CaseStudyViewModel>("CaseStudy");
            Assert.Equal(new[] { "Plant retrofit", "Smart office tower" }, caseStudies.CaseStudyViewItems.Select(c => c.Item.Title));
            caseStudies.SecondPickerSelectedIndex = caseStudies.CaseStudyPresentation.IsDigitalSolutionItems.ToList().IndexOf("Yes");
            Assert.Equal(new[] { "Smart office tower" }, caseStudies.CaseStudyViewItems.Select(c => c.Item.Title));
            caseStudies.SecondPickerSelectedIndex = -1;
            caseStudies.FirstPickerSelectedIndex = caseStudies.CaseStudyPresentation.Industries.ToList().IndexOf("Water");
            Assert.Equal(new[] { "Plant retrofit" }, caseStudies.CaseStudyViewItems.Select(c => c.Item.Title));
        }

        /// <summary>The intent that the action hands to another app (calendar, browser).</summary>
        private static Intent OtherApp(AndroidHost host, Action action)
        {
            var intents = new List<Intent>();
            Action<Intent> started = intents.Add;
            AndroidSystem.ExternalIntent += started;
            try
            {
                action();
                Assert.True(host.RunUntil(() => intents.Any(), TimeSpan.FromSeconds(10)), "no intent to another app");
                return intents[0];
            }
            finally
            {
                AndroidSystem.ExternalIntent -= started;
            }
        }

        /// <summary>The trainings that the backend keeps for the anonymous user.</summary>
        private static string[] Registrations()
        {
            using var client = new HttpClient();
            return JsonConvert.DeserializeObject<string[]>(client.GetStringAsync(AppSession.Backend.BaseUrl + "trainings/registrations").Result);
        }
    }
}
