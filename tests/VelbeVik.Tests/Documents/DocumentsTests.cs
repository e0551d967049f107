/*
 * Drives the running app through its host to check the documents screens against the backend's
 * documents. Each test starts a session, opens a screen with the navigator and then polls the
 * host's run loop until the bound view model shows the expected state, because searches, downloads
 * and navigation finish asynchronously. The helpers share that pattern: Show opens a root view and
 * returns its model, Searched hooks SourceChanged to know when a search ended, Overtaken holds one
 * search inside a database query so that a second one overtakes it, and Download waits until the
 * documents service reports the file on the device. Documents are read fresh from the repository
 * whenever a flag the app wrote is checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.Content;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Stubs.Android;
using Stubs.AndroidHost;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Navigator;
using VelbeVik.Pages.Browser;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Download.AsyncManager;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.SubViews.DocumentsBrowser;
using VelbeVik.SubViews.Documents;
using VelbeVik.SubViews.DocumentsManager;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.SubViews.Products;
using VelbeVik.Tests.FirstRun;
using VelbeVik.Tests.Jobs;
using Xunit;

namespace VelbeVik.Tests.Documents
{
    /// <summary>
    /// The documents jobs on the backend's documents: the public DOC-101 "Product brochure" (Brochure, under
    /// the product 9AAC100109C) and DOC-103 "Installation manual" (Manual, under the product and the application
    /// APP-1), and the internal DOC-102, which a user who is not signed in never sees.
    /// </summary>
    public class DocumentsTests
    {
        /// <summary>
        /// Titles of DOC-101 and DOC-103 as the lists show them; "Installation manual" sorts before
        /// "Product brochure", which the sorted comparisons below rely on.
        /// </summary>
        private const string Brochure = "Product brochure";
        private const string Manual = "Installation manual";

        [Fact]
        public void DocumentationSectionListsThePublicDocumentsByCategoryKindFormatAndText()
        {
            // The host is disposed at the end of the test, which ends the session; tests never
            // overlap because the assembly runs them one at a time.
            using var host = AppSession.Start();
            // The search header's documentation tab opens the section with the typed text.
            var found = Show<BaseDocumentationSectionViewModel>(host, NavigationTypeKey.DocumentationSectionSearchResult, "manual");
            // The text search runs after the view opens, so the test waits for the first items
            // before comparing.
            Assert.True(host.RunUntil(() => found.Items.Any(), TimeSpan.FromSeconds(30)), "the text search found nothing");
            Assert.Equal(new[] { Manual }, Titles(found));

            var section = Show<BaseDocumentationSectionViewModel>(host, NavigationTypeKey.GoToDocumentCategories, string.Empty);
            Assert.True(host.RunUntil(() => section.Items.Any(), TimeSpan.FromSeconds(30)), "no recent documents");
            // The recent list's order is not what is checked here, so titles are sorted: Manual,
            // then Brochure.
            Assert.Equal(new[] { Manual, Brochure }, Titles(section).OrderBy(t => t));

            // APP-1 is a child of the myIndustry2 root; only the manual belongs to the
            // application, so selecting it narrows the list to one title.
            var application = section.DocumentationTreeItems.Single(root => root.ContentKey.ContentKey == "myIndustry2").Elements.Single(e => e.ContentKey.ContentKey == "APP-1");
            application.IsSelected = true;
            // A null filter runs the search just as a tree selection change does.
            Assert.Equal(new[] { Manual }, Search(host, section, null));
            application.IsSelected = false;
            section.DocumentationTreeItems.Single(root => root.ContentKey.ContentKey == "myProducts").IsSelected = true;
            Assert.Equal(new[] { Manual, Brochure }, Search(host, section, null));
            // Reset is wrapped in Searched so its own search has ended before the kind filter
            // runs; otherwise that search could finish late and change the list under the next
            // assertion.
            Searched(host, section, () => section.ResetSelectedCategories.Execute(null));

            // The kind filter takes an index into CategoryFilterList, whose Item2 is the category;
            // the index of Brochure picks it.
            int kind = section.CategoryFilterList.Select(c => c.Item2).ToList().IndexOf(DocumentCategory.Brochure);
            Assert.Equal(new[] { Brochure }, Search(host, section, new ExecuteSearchArgs(SearchFilterType.Kind, kind)));
            // An index of -1 clears the kind filter again; its result is not checked, only waited
            // for.
            Search(host, section, new ExecuteSearchArgs(SearchFilterType.Kind, -1));
            // Both documents are pdf, so the format filter leaves both listed.
            int format = section.ExtensionFilterList.ToList().IndexOf("pdf");
            Assert.Equal(new[] { Manual, Brochure }, Search(host, section, new ExecuteSearchArgs(SearchFilterType.Format, format)));

            // The user lists the application, then adds the products and turns pdf off while that search is at the
            // products: the cancelled search leaves the new one no list of the application alone.
            application.IsSelected = true;
            // The application-only search is run to its end first, so the held search below starts
            // from that list.
            Search(host, section, null);
            section.DocumentationTreeItems.Single(root => root.ContentKey.ContentKey == "myProducts").IsSelected = true;
            // The held search is stopped at its first query naming myProducts; the format search
            // with -1 must list both documents, with no application-only remainder.
            Assert.Equal(new[] { Manual, Brochure }, Overtaken(host, section, "myProducts", new ExecuteSearchArgs(SearchFilterType.Format, -1)));

            // A user in China gets the Chinese section; opened from the documentation tab before anything is typed, a
            // category lists its documents.
            Resolver.Resolve<IUserCurrentSettings>().Country = "CN";
            // A null parameter opens the section as the documentation tab does before any text is
            // typed; the Chinese model is chosen because the country was set to CN.
            var chinese = Show<ChineseDocumentationSectionViewModel>(host, NavigationTypeKey.DocumentationSectionSearchResult, null);
            // A filled extension list shows that the categories have loaded, so the tree can be
            // used.
            Assert.True(host.RunUntil(() => chinese.ExtensionFilterList.Any(), TimeSpan.FromSeconds(30)), "no categories");
            chinese.DocumentationTreeItems.Single(root => root.ContentKey.ContentKey == "myIndustry2").Elements.Single(e => e.ContentKey.ContentKey == "APP-1").IsSelected = true;
            // Waited on by its titles instead of SourceChanged, comparing until exactly the manual
            // is listed.
            chinese.ExecuteSearch.Execute(null);
            Assert.True(host.RunUntil(() => Titles(chinese).SequenceEqual(new[] { Manual }), TimeSpan.FromSeconds(30)), "the category lists nothing");

            // With the key documents selected too, the user picks pdf while the search is at the application: the
            // cancelled search leaves no half of its list for the new one.
            chinese.DocumentationTreeItems.Single(root => root.ContentKey.ContentKey == "keyDocuments").IsSelected = true;
            // Held at APP-1 this time; the pdf index comes from this model's own extension list,
            // which may differ from the other section's.
            Assert.Equal(new[] { Manual, Brochure }, Overtaken(host, chinese, "APP-1", new ExecuteSearchArgs(SearchFilterType.Format, chinese.ExtensionFilterList.ToList().IndexOf("pdf"))));
        }

        [Fact]
        public void DocumentsBrowserListsTheRecentDocumentsTheTreeSortsAndShowsTheDownloadedOnes()
        {
            using var host = AppSession.Start();
            // The SharePoint page key opens the documents browser, which derives from the
            // documentation section model, so the shared helpers work on it.
            var browser = Show<DocumentsBrowserViewModel>(host, NavigationTypeKey.SharePointPage, string.Empty);
            Assert.True(host.RunUntil(() => browser.Items.Any(), TimeSpan.FromSeconds(30)), "no recent documents");
            // Unsorted here: the browser's recent list shows the brochure first.
            Assert.Equal(new[] { Brochure, Manual }, Titles(browser));

            var application = browser.DocumentationTreeItems.Single(root => root.ContentKey.ContentKey == "myIndustry2").Elements.Single(e => e.ContentKey.ContentKey == "APP-1");
            application.IsSelected = true;
            Assert.Equal(new[] { Manual }, Search(host, browser, null));
            application.IsSelected = false;
            // Deselecting and searching again brings back the full list before sorting.
            Search(host, browser, null);

            // Passing true sorts ascending by name, which puts the manual first.
            browser.SortByNameCommand.Execute(true);
            Assert.True(host.RunUntil(() => Titles(browser).SequenceEqual(new[] { Manual, Brochure }), TimeSpan.FromSeconds(30)), "not sorted by name");

            // Only DOC-103 is on the device, so the download-status filter lists the manual alone.
            Download(host, Document("DOC-103"));
            browser.OpenFiltersCommand.Execute(SearchFilterType.DownloadStatus);
            Assert.True(host.RunUntil(() => Titles(browser).SequenceEqual(new[] { Manual }), TimeSpan.FromSeconds(30)), "the downloaded-only filter");
        }

        [Fact]
        public void ARowCopiesItsLinkMailsIsAFavouriteAndSharesOnceDownloaded()
        {
            using var host = AppSession.Start();
            // Every intent the app sends outside itself is collected; the delegate is kept in a
            // variable so the same instance can be removed in finally.
            var intents = new List<Intent>();
            Action<Intent> sent = intents.Add;
            AndroidSystem.ExternalIntent += sent;
            try
            {
                var section = Show<BaseDocumentationSectionViewModel>(host, NavigationTypeKey.GoToDocumentCategories, string.Empty);
                Assert.True(host.RunUntil(() => section.Items.Any(), TimeSpan.FromSeconds(30)), "no documents");
                var row = section.Items.Single(item => item.Text == Brochure);

                row.Item.ShareDocumentUrlCommand.Execute(null);
                // The clipboard may still be empty while the copy runs, so the null case compares
                // as false and the loop keeps waiting.
                Assert.True(host.RunUntil(() => Xamarin.Essentials.Clipboard.Text?.Contains("DocumentID=DOC-101") == true, TimeSpan.FromSeconds(30)), "no link copied");

                // The menu of a document that is not on the device offers no Share.
                row.CheckCommand.Execute(null);
                // Ticking the row fills the selection menu; the brochure is not downloaded yet, so
                // Share is absent.
                Assert.DoesNotContain(MenuAction.Share, section.SelectMenuActions());
                section.SendEmailCommand.Execute(null);
                Assert.True(host.RunUntil(() => intents.Any(), TimeSpan.FromSeconds(30)), "no mail");
                // The mail is a send intent with the title as subject and the link in the text.
                Assert.Equal(Intent.ActionSend, intents[0].Action);
                Assert.Equal(Brochure, intents[0].GetStringExtra(Intent.ExtraSubject));
                Assert.Contains("DocumentID=DOC-101", intents[0].GetStringExtra(Intent.ExtraText));
                // The row stays ticked after the mail; the user unticks it.
                row.CheckCommand.Execute(null);

                // The favourite flag is written to the database, so it is read back through a
                // fresh Document call on each poll.
                row.Item.ChangeFavoriteStatusCommand.Execute(null);
                Assert.True(host.RunUntil(() => Document("DOC-101").Favorite, TimeSpan.FromSeconds(30)), "not a favourite");
                // The favourite filter is a toggle: the first run lists only the brochure, the
                // second turns it off again.
                Assert.Equal(new[] { Brochure }, Searched(host, section, () => section.FavoriteFilterCommand.Execute(null)));
                Searched(host, section, () => section.FavoriteFilterCommand.Execute(null));

                Download(host, Document("DOC-101"));
                // The search after the download rebuilds the rows, so the brochure's row is
                // fetched again before ticking it.
                Searched(host, section, () => section.ExecuteSearch.Execute(null));
                row = section.Items.Single(item => item.Text == Brochure);
                row.CheckCommand.Execute(null);
                Assert.Contains(MenuAction.Share, section.SelectMenuActions());
                // Share sends a chooser wrapping a send intent, hence the second intent and the
                // unwrapping below.
                section.ShareCommand.Execute(null);
                Assert.True(host.RunUntil(() => intents.Count == 2, TimeSpan.FromSeconds(30)), "no share");
                var chooser = intents[1];
                Assert.Equal(Intent.ActionChooser, chooser.Action);
                var share = (Intent)chooser.Extras.Get(Intent.ExtraIntent);
                Assert.Equal(Intent.ActionSend, share.Action);
                Assert.Equal("application/pdf", share.Type);
                var stream = (global::Android.Net.Uri)share.Extras.Get(Intent.ExtraStream);
                // The shared stream is read through a content resolver and must hold exactly the
                // backend's file.
                Assert.Equal(Backend("doc-101.pdf"), ReadAll(new ContentResolver().OpenInputStream(stream)));

                section.Items.Single(item => item.Text == Manual).CheckCommand.Execute(null);
                section.AddCommand.Execute(null);
                // Adding the ticked rows opens My Selection in adding mode, which the test
                // recognises by CanSort being false.
                Assert.True(host.RunUntil(() => (AppSession.BoundModel as MySelectionFilterViewModel)?.CanSort == false, TimeSpan.FromSeconds(30)), "My Selection is not adding");
                // The user makes a portfolio for it with "+", then puts the brochure in with the row's own "add" button.
                var navigator = Resolver.Resolve<INavigator>();
                // The add command is only used once the navigator has finished opening the screen.
                Assert.True(host.RunUntil(() => !navigator.IsBusy, TimeSpan.FromSeconds(30)), "the navigator stays busy");
                ((MySelectionFilterViewModel)AppSession.BoundModel).AddItemCommand.Execute(null);
                Assert.True(host.RunUntil(() => AppSession.BoundModel is PortfolioDraftViewModel && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no new portfolio");
                ((PortfolioDraftViewModel)AppSession.BoundModel).SavePortfolioCommand.Execute(new PortfolioDraftItem { Name = "Visit" });
                // Saving the draft portfolio returns to the same section model instance.
                Assert.True(host.RunUntil(() => AppSession.BoundModel == section && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "not back in the section");
                section.Items.Single(item => item.Text == Brochure).Item.AddItemCommand.Execute(null);
                host.AddToPortfolio("Visit", section);
                // The portfolio named Visit must end with both documents; the 2 is passed to
                // PortfolioItems along with the name.
                Assert.Equal(new[] { Manual, Brochure }, host.PortfolioItems("Visit", 2));

                // The product page's documents: its "show all" opens them.
                host.Wait(navigator.GoBackToTheDashboard());
                // The product is looked up by its content key off the main thread and shown as a
                // search result would show it.
                var product = host.Wait(Task.Run(() => Resolver.Resolve<INavigationElementService>().GetForContentKey("9AAC100109C", true, false)));
                host.Wait(navigator.ShowView(product, true));
                ((ProductViewModel)AppSession.BoundModel).ShowMoreDocumentsCommand.Execute(null);
                Assert.True(host.RunUntil(() => (AppSession.BoundModel as DocumentsDetailsViewModel)?.DocumentsLoaded == true, TimeSpan.FromSeconds(30)), "no product documents");
                // A row per kind of document, with its count.
                Assert.Equal(new[] { "DocumentCategory_Brochures".Localize() + " (1)", "DocumentCategory_Manual".Localize() + " (1)" },
                    ((DocumentsDetailsViewModel)AppSession.BoundModel).Items.Select(item => item.Text).OrderBy(t => t));
            }
            finally
            {
                AndroidSystem.ExternalIntent -= sent;
            }
        }

        /// <summary>
        /// A signed-in user's favourite stays a favourite through the sync, which takes the favourites back from the
        /// backend and flags their documents again.
        /// </summary>
        [Fact]
        public void AFavouriteStaysAFavouriteThroughTheSignedInUsersSync()
        {
            using var host = AppSession.Start();
            // a new user of the backend, whose portfolios no other test touches
            using var backend = new HttpClient { BaseAddress = new Uri(AppSession.Backend.BaseUrl) };
            // A new username per run gives a fresh backend user; the token and user id come from
            // the login reply.
            var login = JsonNode.Parse(host.Wait(backend.PostAsync("login", new StringContent("{\"username\":\"" + Guid.NewGuid().ToString("N") + "\"}", Encoding.UTF8, "application/json")))
                .Content.ReadAsStringAsync().Result);
            // Saving the login data makes the app treat the user as signed in without the browser.
            host.Wait(Resolver.Resolve<IAuthenticationManager>().SaveLoginData(new LoginResult { ClientAuthenticationToken = (string)login["ClientAuthenticationToken"], UserId = (int)login["UserId"] }));
            var section = Show<BaseDocumentationSectionViewModel>(host, NavigationTypeKey.GoToDocumentCategories, string.Empty);
            Assert.True(host.RunUntil(() => section.Items.Any(), TimeSpan.FromSeconds(30)), "no documents");
            section.Items.Single(item => item.Text == Brochure).Item.ChangeFavoriteStatusCommand.Execute(null);
            var portfolios = Resolver.Resolve<IPortfolioService>();
            // The portfolio calls are polled until the favourites section holds the brochure.
            Assert.True(host.RunUntil(() => portfolios.GetPortfolioItems(portfolios.GetFavoritesDocumentationSection().Result).Any(), TimeSpan.FromSeconds(30)), "not in the favourites");

            host.Wait(Resolver.Resolve<IPortfolioSynchronizationService>().SynchronizePortfoliosAsync());
            // After the sync takes the favourites back from the backend, the local document row
            // must still be flagged.
            Assert.True(Document("DOC-101").Favorite, "the sync left the document unflagged");
        }

        [Fact]
        public void ATappedDocumentOpensInTheViewerWithTheBackendsFileAndAnInternalOneIsRefused()
        {
            using var host = AppSession.Start();
            var section = Show<BaseDocumentationSectionViewModel>(host, NavigationTypeKey.GoToDocumentCategories, string.Empty);
            Assert.True(host.RunUntil(() => section.Items.Any(), TimeSpan.FromSeconds(30)), "no documents");

            section.Items.Single(item => item.Text == Manual).ItemClickCommand.Execute(null);
            // The viewer is the top modal; it counts as showing once its document source is set.
            Assert.True(host.RunUntil(() => Viewer()?.DocumentSource != null, TimeSpan.FromSeconds(30)), "nothing shown");
            Assert.Equal(Manual, Viewer().Title);
            Assert.Equal(DRAVEVIO.DRASALIN.CommunicationModel.Enum.MediaType.Pdf, Viewer().DocumentMedia);
            // The viewer's file on disk must match the backend's bytes exactly.
            Assert.Equal(Backend("doc-103.pdf"), File.ReadAllBytes(Viewer().FilePath));
            Viewer().CloseCommand.Execute(null);
            Assert.True(host.RunUntil(() => Viewer() == null, TimeSpan.FromSeconds(30)), "the viewer stays open");

            // A user who is not signed in gets no internal document, wherever it is opened from: its download ends at the
            // server's refusal, which the app logs.
            string log = LogHelper.SimpleLogger.CurrentFileLogPath;
            // The log's current length marks where this test's lines begin, so only the refusal's
            // lines are read below.
            long logged = new FileInfo(log).Length;
            // The opening is started without waiting: the refusal's dialog has to be answered
            // first, then the opening is waited for.
            var opening = Resolver.Resolve<INavigator>().ShowDocument(Document("DOC-102"));
            string message = "MessageBox_CannotDownloadFile_Title".Localize();
            Assert.True(host.RunUntil(() => AndroidSystem.Dialogs.Any(d => d.IsShowing && d.Message == message), TimeSpan.FromSeconds(30)), "no message");
            var refused = AndroidSystem.Dialogs.Single(d => d.IsShowing && d.Message == message);
            // The message box has one button, which closes it.
            refused.Answer(refused.Buttons.Single());
            host.Wait(opening);
            Assert.True(host.RunUntil(() => Viewer() == null, TimeSpan.FromSeconds(30)), "the viewer stays open");
            // The refused download leaves nothing on the device.
            Assert.False(Resolver.Resolve<IDocumentService>().IsDocumentDownloadedOffline(Document("DOC-102")));
            // ReadWrite sharing lets the file open while the logger keeps writing to it.
            using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            reader.BaseStream.Position = logged;
            string refusal = reader.ReadToEnd();
            Assert.Contains("403 (Forbidden)", refusal);
            // The refusal must be logged as the server's 403, not end in a null reference.
            Assert.DoesNotContain("NullReferenceException", refusal);
        }

        [Fact]
        public void DownloadFromTheContextMenuGoesToTheManagerWhichPausesResumesAndCancels()
        {
            using var host = AppSession.Start();
            var downloads = Resolver.Resolve<IWaitableDocumentDownloadManager>();
            // On a network this slow the user pauses each download as soon as it starts. The downloads start on their own
            // threads, so the set of started ones is shared under a lock.
            var files = Resolver.Resolve<IFileDownloadManager>();
            // Download ids whose start has already been handled; Add returns false for a repeat,
            // so each download is paused only on its first InProgress status.
            var started = new HashSet<Guid>();
            EventHandler<FileDownloadInfo> pauseAtStart = (sender, info) =>
            {
                bool first;
                lock (started)
                    first = info.Status == DownloadStatus.InProgress && started.Add(info.DownloadId);
                if (first)
                    files.PauseDownload(info.DownloadId);
            };
            // Subscribed before the downloads are started, so no first InProgress status is
            // missed.
            files.DownloadStatusChanged += pauseAtStart;
            // Declared outside the try because the rows are used after the handler is removed.
            DocumentsManagerViewModel manager;
            try
            {
                var section = Show<BaseDocumentationSectionViewModel>(host, NavigationTypeKey.GoToDocumentCategories, string.Empty);
                Assert.True(host.RunUntil(() => section.Items.Any(), TimeSpan.FromSeconds(30)), "no documents");
                foreach (var row in section.Items)
                {
                    row.CheckCommand.Execute(null);
                }
                section.DownloadCommand.Execute(null);
                Assert.True(host.RunUntil(() => AppSession.BoundModel is DocumentsManagerViewModel, TimeSpan.FromSeconds(30)), "no manager");
                manager = (DocumentsManagerViewModel)AppSession.BoundModel;
                // Both ticked documents must be paused in the download manager; the message lists
                // the statuses actually found.
                Assert.True(host.RunUntil(() => downloads.Items.Count(d => d.Status == DownloadStatus.Paused) == 2, TimeSpan.FromSeconds(30)),
                    "the downloads are not paused: " + string.Join(", ", downloads.Items.Select(d => d.Status)));
                // The manager's rows reflect the paused downloads separately, so they are waited
                // for too.
                Assert.True(host.RunUntil(() => Running(manager).Count == 2, TimeSpan.FromSeconds(30)), "the manager shows no paused downloads");
            }
            finally
            {
                files.DownloadStatusChanged -= pauseAtStart;
            }

            Running(manager).Single(row => row.Text == Brochure).ResumeDownloadCommand.Execute(null);
            Running(manager).Single(row => row.Text == Manual).CancelDownloadCommand.Execute(null);
            // Done means the manager's download list is empty and the presentation documents group
            // has appeared.
            Assert.True(host.RunUntil(() => !downloads.Items.Any() && manager.Groups.Any(row => row.Item.Kind == DocumentsManagerFileItemGroupKind.PresentationDocuments),
                TimeSpan.FromSeconds(30)), "the resumed download did not end among the downloaded documents");
            Assert.Empty(Running(manager));
            Assert.Equal(new[] { Brochure }, manager.Groups.Where(row => row.Item.Kind == DocumentsManagerFileItemGroupKind.PresentationDocuments).Select(row => row.Text));
            var local = Resolver.Resolve<ILocalDocumentService>();
            // The resumed brochure is stored with the backend's bytes; the cancelled manual has no
            // local document.
            Assert.Equal(Backend("doc-101.pdf"), File.ReadAllBytes(local.GetDocument("DOC-101", "1").LocalPath));
            Assert.Null(local.GetDocument("DOC-103", "1"));
        }

        [Fact]
        public void TheManagerDownloadsAgainADocumentThatTheContentUpdateFoundChanged()
        {
            using var host = AppSession.Start();
            Download(host, Document("DOC-101"));
            var local = Resolver.Resolve<ILocalDocumentService>();
            // The first download's path is kept to check that the new download replaces that file.
            string first = local.GetDocument("DOC-101", "1").LocalPath;
            // What a content update leaves when the backend's DOC-101 changed: a newer row, flagged updated.
            var changed = new DateTime(2026, 11, 20, 0, 0, 0, DateTimeKind.Utc);
            // A content update's result is written straight to the row: a newer changed date and
            // the updated flag.
            host.Wait(Task.Run(() =>
            {
                using var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create();
                var document = new DocumentItemRepository(uow).Get("DOC-101", "1");
                document.ChangedDate = changed;
                document.IsUpdated = true;
                uow.AsyncConnection.GetConnection().Update(document);
            }));

            var manager = Show<DocumentsManagerViewModel>(host, NavigationTypeKey.GoToDocumentDownloadManager, null);
            // The manager offers the update once it shows the brochure's row as updated.
            Assert.True(host.RunUntil(() => manager.Groups.Any(row => row.Text == Brochure && row.IsUpdated), TimeSpan.FromSeconds(30)), "no update offered");
            manager.Groups.Single(row => row.Text == Brochure).CheckCommand.Execute(null);
            Assert.Contains(MenuAction.Download, manager.SelectMenuActions());
            manager.DownloadCommand.Execute(null);
            // The local document keeps its changed date as ticks, so the new date's ticks mark the
            // second download; the empty download list marks its end.
            Assert.True(host.RunUntil(() => local.GetDocument("DOC-101", "1")?.ChangedDate == changed.Ticks && !Resolver.Resolve<IWaitableDocumentDownloadManager>().Items.Any(),
                TimeSpan.FromSeconds(30)), "not downloaded again");
            Assert.Equal(Backend("doc-101.pdf"), File.ReadAllBytes(local.GetDocument("DOC-101", "1").LocalPath));
            // The earlier file is gone after the replacement.
            Assert.False(File.Exists(first));
            // No update remains pending once the document is downloaded again.
            Assert.Empty(local.DocumentUpdates());
        }

        #region helpers

        /// <summary>
        /// Opens the key as a root view and waits until the bound model has the asked type, which
        /// it returns.
        /// </summary>
        private static T Show<T>(AndroidHost host, NavigationTypeKey key, object parameter)
        {
            host.Wait(Resolver.Resolve<INavigator>().ShowRootView(key, parameter));
            Assert.True(host.RunUntil(() => AppSession.BoundModel is T, TimeSpan.FromSeconds(30)), "no " + typeof(T).Name);
            return (T)AppSession.BoundModel;
        }

        /// <summary>
        /// Null when no modal is open or the top modal is not a media viewer.
        /// </summary>
        private static MediaViewModel Viewer() =>
            Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()?.BindingContext as MediaViewModel;

        /// <summary>
        /// Manager rows whose item is a downloadable file item, that is downloads still listed; a
        /// fresh list on each call.
        /// </summary>
        private static List<DocumentsManagerDownloadableFileItem> Running(DocumentsManagerViewModel manager) =>
            manager.Groups.Select(row => row.Item).OfType<DocumentsManagerDownloadableFileItem>().ToList();

        /// <summary>The bytes of a file as the backend serves it.</summary>
        private static byte[] Backend(string file)
        {
            using var client = new System.Net.Http.HttpClient();
            // Fetched synchronously with Result so the bytes can be compared directly in an
            // assertion.
            return client.GetByteArrayAsync(AppSession.Backend.BaseUrl + "files/" + file).Result;
        }

        private static byte[] ReadAll(Stream stream)
        {
            // The stream is disposed along with the copy once read.
            using (stream)
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        /// <summary>
        /// Titles in the list's own order, taken from each row's document item.
        /// </summary>
        private static List<string> Titles(BaseDocumentationSectionViewModel list) => list.Items.Select(item => item.Item.DocumentItem.Title).ToList();

        /// <summary>Runs the list's search as a filter or tree change does; the titles it lists, by title.</summary>
        private static List<string> Search(AndroidHost host, BaseDocumentationSectionViewModel list, object filter) =>
            Searched(host, list, () => list.ExecuteSearch.Execute(filter));

        private static List<string> Searched(AndroidHost host, BaseDocumentationSectionViewModel list, Action action)
        {
            // Set on any SourceChanged, whether the list ended empty or not.
            bool done = false;
            EventHandler<bool> changed = (sender, empty) => done = true;
            // Subscribed before the action so a search that ends at once is still seen.
            list.SourceChanged += changed;
            action();
            Assert.True(host.RunUntil(() => done, TimeSpan.FromSeconds(30)), "the search did not end");
            list.SourceChanged -= changed;
            // Sorted so callers compare titles independent of the list's order.
            return Titles(list).OrderBy(t => t).ToList();
        }

        /// <summary>
        /// Runs the list's search, holds it at its first query that names <paramref name="at"/> and overtakes it with a
        /// filter's search; the titles that one lists.
        /// </summary>
        private static List<string> Overtaken(AndroidHost host, BaseDocumentationSectionViewModel list, string at, object filter)
        {
            // The connection is the one the tracer is attached to; each traced query is passed to
            // the tracer as text.
            using var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create();
            var connection = uow.AsyncConnection.GetConnection();
            using var reached = new System.Threading.ManualResetEventSlim();
            using var overtaken = new System.Threading.ManualResetEventSlim();
            // The first query that contains the given key sets reached and then blocks its own
            // thread for up to 60 seconds, holding that search mid-way; later queries pass because
            // reached is already set.
            connection.Tracer = query =>
            {
                if (query.Contains(at) && !reached.IsSet)
                {
                    reached.Set();
                    overtaken.Wait(TimeSpan.FromSeconds(60));
                }
            };
            // Tracing is on only while the held search and the overtaking one run.
            connection.Trace = true;
            list.ExecuteSearch.Execute(null);
            Assert.True(host.RunUntil(() => reached.IsSet, TimeSpan.FromSeconds(30)), "the search did not reach " + at);
            // The filter's search runs while the first search is still blocked, and is waited for
            // to its end.
            var overtaking = Search(host, list, filter);
            connection.Trace = false;
            // The held query is released only after the overtaking result is taken, so the titles
            // returned are the overtaking search's.
            overtaken.Set();
            return overtaking;
        }

        private static DocumentItem Document(string id)
        {
            using var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create();
            // A fresh read each call, so flags and dates written by the app are seen; every
            // document here is read with "1" as its second key.
            return new DocumentItemRepository(uow).Get(id, "1");
        }

        /// <summary>A download that the documents service starts, to its end.</summary>
        private static void Download(AndroidHost host, DocumentItem document)
        {
            // Starts the download through the documents service, then polls until the service
            // reports the document on the device.
            host.Wait(Resolver.Resolve<IDocumentService>().StartDownloadDocumentOfflineAsync(document, null));
            Assert.True(host.RunUntil(() => Resolver.Resolve<IDocumentService>().IsDocumentDownloadedOffline(document), TimeSpan.FromSeconds(30)), "not downloaded");
        }

        #endregion
    }
}
