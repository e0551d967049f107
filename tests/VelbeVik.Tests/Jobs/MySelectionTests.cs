using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using Newtonsoft.Json.Linq;
using Stubs.Android;
using Stubs.AndroidHost;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Writer;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.TopBar;
using VelbeVik.Navigator;
using VelbeVik.Pages;
using VelbeVik.Pages.Base;
using VelbeVik.Pages.Browser;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Update;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Update.JobsSpecific;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.SubViews.Hamburger;
using VelbeVik.SubViews.MySelectionFolders;
using VelbeVik.SubViews.PdfEditor;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.SubViews.Products.SubProduct;
using VelbeVik.Tests.FirstRun;
using VelbeVik.Tests.Services;
using VelbeVik.Utilities.Messaging;
using VelbeVik.VmServices.Portfolio;
using Xunit;

namespace VelbeVik.Tests.Jobs
{
    /// <summary>My Selection: portfolios, the local document lists, import, the PDF editor and sales mode.</summary>
    public class MySelectionTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The dashboard tile opens My Selection with what the update stored from the backend: key documents, the
        /// favourites and the predefined portfolios, whose items open. "+" creates a portfolio (an empty title is
        /// refused); a document from the viewer goes into it, and the portfolio lists and opens it; a folder is created
        /// in it, opens and lists what is pasted into it; the portfolio is removed.
        /// </summary>
        [Fact]
        public void PortfoliosAreServedCreatedFilledAndOpened()
        {
            using var host = AppSession.Start();
            var navigator = Resolver.Resolve<INavigator>();
            ((StandardDashboardViewModel)AppSession.BoundModel).OpenRootWithNavigationTypeKey(NavigationTypeKey.MySelectionList);
            var mySelection = WaitFor<MySelectionFilterViewModel>(host);
            Assert.Equal(new[] { "Starter kit", "Trade fair" }, mySelection.Groups.Single(g => g.Name == "MySelection_Section_Predefined_Portfolios_Title").Select(i => i.Text));
            Assert.Contains(mySelection.KeyDocumentsTitle, mySelection.Items.Select(i => i.Text));
            Assert.Contains(mySelection.FavoritesTitle, mySelection.Items.Select(i => i.Text));

            Tap(mySelection, "Starter kit");
            Assert.Equal(new[] { "Wall switch", "Product brochure" }, Rows(host, WaitFor<PortfolioViewModel>(host), 2));
            host.Wait(navigator.NavigateBack());

            mySelection = WaitFor<MySelectionFilterViewModel>(host);
            mySelection.AddItemCommand.Execute(null);
            var draft = WaitFor<PortfolioDraftViewModel>(host);
            Assert.False(draft.TitleValidationRule.Validate("").IsValid);
            draft.SavePortfolioCommand.Execute(new PortfolioDraftItem { Name = "Trip", Headline = "Spring" });
            mySelection = WaitFor<MySelectionFilterViewModel>(host);
            host.Wait(mySelection.OnBackAsync());
            Assert.Contains("Trip", mySelection.Groups.Single(g => g.Name == "MySelection_Section_Portfolios_Title").Select(i => i.Text));

            // the viewer's "add": My Selection for adding, where a tap on the portfolio takes the document
            host.Wait(navigator.ShowDocument(Resolver.Resolve<IDocumentService>().GetContentItemCorrespondingDocument("DOC-101", "1")));
            var viewer = (MediaViewModel)Resolver.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage.Navigation.ModalStack.Last().BindingContext;
            viewer.AddCommand.Execute(null);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is MySelectionFilterViewModel m && m != mySelection && !navigator.IsBusy, Wait), "no My Selection to add to");
            Tap((MySelectionFilterViewModel)AppSession.BoundModel, "Trip");
            Assert.True(host.RunUntil(() => AppSession.BoundModel == mySelection && !navigator.IsBusy, Wait), "not back in My Selection");

            Tap(mySelection, "Trip");
            var trip = WaitFor<PortfolioViewModel>(host);
            Assert.Equal(new[] { "Product brochure" }, Rows(host, trip, 1));
            Tap(trip, "Product brochure");
            Assert.True(host.RunUntil(() => Viewer()?.Title == "Product brochure", Wait), "the document does not open");
            Viewer().CloseCommand.Execute(null);
            Assert.True(host.RunUntil(() => Viewer() == null && AppSession.BoundModel == trip && !navigator.IsBusy, Wait), "the viewer does not close");
            trip.CreateFolderCommand.Execute(null);
            WaitFor<EditPortfolioFolderViewModel>(host).SaveChangesCommand.Execute("Offers");
            Assert.True(host.RunUntil(() => AppSession.BoundModel == trip && !navigator.IsBusy, Wait), "not back in the portfolio");
            Assert.Contains("Offers", Rows(host, trip, 2));

            // the folder opens: the brochure copied from the portfolio is pasted into it and listed; Back shows the portfolio
            trip.AddToSelectedCommand.Execute(trip.Items.First(i => i.Text == "Product brochure"));
            trip.CopyCommand.Execute(null);
            Tap(trip, "Offers");
            var offers = WaitFor<PortfolioFolderViewModel>(host);
            offers.PasteCommand.Execute(null);
            Assert.True(host.RunUntil(() => offers.Items.Select(i => i.Text).SequenceEqual(new[] { "Product brochure" }), Wait), "the folder does not list its items");
            host.Wait(navigator.NavigateBack());
            Assert.True(host.RunUntil(() => AppSession.BoundModel == trip && !navigator.IsBusy, Wait), "not back in the portfolio");
            Assert.Equal(new[] { "Product brochure", "Offers" }, Rows(host, trip, 2));

            // the portfolio is removed after the user confirms
            host.Wait(navigator.NavigateBack());
            mySelection = WaitFor<MySelectionFilterViewModel>(host);
            mySelection.AddToSelectedCommand.Execute(mySelection.Items.First(i => i.Text == "Trip"));
            mySelection.RemoveCommand.Execute(null);
            string confirm = "Settings_ConfirmDeleteOfData_Ok".Localize();
            Assert.True(host.RunUntil(() => AndroidSystem.Dialogs.Any(d => d.Buttons.Contains(confirm)), Wait), "no confirmation");
            AndroidSystem.Dialogs.Single(d => d.Buttons.Contains(confirm)).Answer(confirm);
            Assert.True(host.RunUntil(() => mySelection.Items.All(i => i.Text != "Trip"), Wait), "the portfolio is still listed");
        }

        /// <summary>
        /// A signed-in user's portfolio sync: the backend receives the user's portfolio with its documents, sub-products (one
        /// from the product screen, one from the search's online list) and folder (and none of the predefined ones), and a
        /// later sync, which takes the unchanged portfolio back from the backend, keeps all of them.
        /// </summary>
        [Fact]
        public void ASignedInUsersPortfolioGoesToTheBackendAndComesBack()
        {
            using var host = AppSession.Start();
            var backend = new HttpClient { BaseAddress = new Uri(AppSession.Backend.BaseUrl) };
            // a new user of the backend, whose portfolios no other test touches
            var login = JObject.Parse(backend.PostAsync("login", new StringContent("{\"username\":\"" + Guid.NewGuid().ToString("N") + "\"}", Encoding.UTF8, "application/json"))
                .Result.Content.ReadAsStringAsync().Result);
            SignIn(host, (string)login["ClientAuthenticationToken"], (int)login["UserId"]);
            var portfolios = Resolver.Resolve<IPortfolioService>();
            var trip = host.Wait(portfolios.CreatePortfolioAsync("Trip", "Spring"));
            foreach (string document in new[] { "DOC-101", "DOC-103" })
            {
                host.Wait(portfolios.AddContentToPortfolioAsync(DocumentsHelpers.CreatePortfolioItem(Resolver.Resolve<IDocumentService>().GetContentItemCorrespondingDocument(document, "1")), trip));
            }
            var subProduct = host.Wait(Resolver.Resolve<IPisService>().GetSubProductAsync("1SDA000001"));
            host.Wait(Resolver.Resolve<ISubProductService>().Store(subProduct));
            host.Wait(portfolios.AddContentToPortfolioAsync(new PortfolioContentBO(null, subProduct.DisplayName, "1SDA000001", LinkedItemType.SubProduct, false, false,
                PortfolioKind.NotSet, ContentType.ObjectData, false), trip));
            var offers = host.Wait(portfolios.CreateFolderAsync("Offers", Guid.Empty, trip));
            // a sub-product ticked in the search's online list goes into the portfolio too
            var search = host.OpenFromMenu<FullTextSearchViewModel>("Main_SearchButton_Title");
            UserSteps.Find<DashboardTopBar>(host.MainPage).SearchHeader.SetText("breaker");
            Assert.True(host.RunUntil(() => search.ViewItems.OfType<DownloadableSearchGroupViewItem>().SingleOrDefault()?.Count == 2, Wait), "no online hits");
            search.ViewItems.OfType<DownloadableSearchGroupViewItem>().Single().ItemClickCommand.Execute(null);
            var more = host.Shows<SearchShowMoreViewModel>();
            Assert.True(host.RunUntil(() => more.ViewItems.Count == 2, Wait), "the online list is empty");
            // the list's progress bar animates for as long as it lives, and the host waits for an idle main loop at its end
            UserSteps.Find<ConnectProgressBar>(host.MainPage).CancelAnimation();
            more.ViewItems.Single(i => i.Text == "Circuit breaker 32A").CheckCommand.Execute(null);
            more.AddCommand.Execute(null);
            host.AddToPortfolio("Trip", more);

            var sync = Resolver.Resolve<IPortfolioSynchronizationService>();
            host.Wait(sync.SynchronizePortfoliosAsync());
            backend.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "basic " + (string)login["ClientAuthenticationToken"]);
            var kept = JArray.Parse(backend.GetStringAsync("manage/synchronizeportfolio/GB-en/get/12").Result);
            Assert.Equal(new[] { "DOC-101", "DOC-103", "1SDA000001", offers.ToString("N"), "1SDA000002" }, kept.Single(p => (string)p["Name"] == "Trip")["Items"].Select(i => (string)i["Cid"]));
            Assert.DoesNotContain(kept, p => (string)p["Name"] == "Starter kit");

            host.Wait(portfolios.CreatePortfolioAsync("Fair", "Autumn"));
            host.Wait(sync.SynchronizePortfoliosAsync());
            Assert.Equal(new[] { "Product brochure", "Installation manual", subProduct.DisplayName, "Offers", "Circuit breaker 32A" }, host.PortfolioItems("Trip", 5));
            Assert.Equal(new[] { "Starter kit", "Trade fair", "Fair", "Trip" }, portfolios.GetPortfolioContainers(false).Select(c => c.Name));
            // the stored items, which the offline screens read, keep the sub-products' names
            var stored = portfolios.GetPortfolioItems(portfolios.GetPortfolioByGid(trip));
            Assert.Equal(subProduct.DisplayName, stored.Single(i => i.ContentKey == "1SDA000001").Name);
            var found = stored.Single(i => i.ContentKey == "1SDA000002");
            Assert.Equal(("Circuit breaker 32A", LinkedItemType.SubProduct), (found.Name, found.Type));
        }

        /// <summary>
        /// When the upload fails (the backend refuses the user's token), the update keeps the portfolios of the store
        /// it replaces: the user's own portfolio and the favourites.
        /// </summary>
        [Fact]
        public void AFailedUploadKeepsTheLocalPortfolios()
        {
            using var host = AppSession.Start();
            var claims = "{\"InsertDate\":\"" + DateTime.UtcNow.ToString("o") + "\",\"ExpireDate\":\"" + DateTime.UtcNow.AddHours(1).ToString("o")
                + "\",\"UserId\":1002,\"Claims\":{\"1\":\"ben@partner.example\",\"2\":\"False\"}}";
            SignIn(host, Convert.ToBase64String(Encoding.UTF8.GetBytes(claims + ":not-the-backend's-signature")), 1002);
            var portfolios = Resolver.Resolve<IPortfolioService>();
            host.Wait(portfolios.CreatePortfolioAsync("Trip", "Spring"));
            var favorites = portfolios.GetFavorites().Gid;

            host.Wait(Resolver.Resolve<IPortfolioSynchronizationService>().SynchronizePortfoliosAsync());
            Assert.Contains("Trip", portfolios.GetPortfolioContainers(false).Select(c => c.Name));
            Assert.Equal(favorites, portfolios.GetFavorites()?.Gid);
        }

        /// <summary>
        /// A portfolio change made while an update runs waits for that update to end; each update that finishes drops
        /// the wait, and a change during a later update waits again.
        /// </summary>
        [Fact]
        public void AChangeDuringAnUpdateWaitsForItsEnd()
        {
            var asked = 0;
            var messenger = new MessagingCenterWrapper();
            var sync = new PortfolioSynchronizationService(null, messenger, Fake<IUpdateService>.Of((name, args) => { asked++; return true; }),
                null, null, Fake<IAuthenticationManager>.Of((name, args) => true));
            int StateChanged() { asked = 0; messenger.Send(MessageKeys.UpdateStateChanged); return asked; }
            sync.StartSynchronization();
            messenger.Send(MessageKeys.UpdateFinished);
            Assert.Equal(0, StateChanged());
            sync.StartSynchronization();
            Assert.Equal(1, StateChanged());
            messenger.Send(MessageKeys.UpdateFinished);
            Assert.Equal(0, StateChanged());
        }

        /// <summary>
        /// A document opened in the viewer is stored: the menu's My Selection lists it, by its title, under the
        /// stored documents, and it opens from there with the backend's bytes. Added from there to a portfolio, its menu
        /// in the portfolio offers Share, as for a document on the device.
        /// </summary>
        [Fact]
        public void AStoredDocumentIsListedAndOpens()
        {
            using var host = AppSession.Start();
            var navigator = Resolver.Resolve<INavigator>();
            host.Wait(navigator.ShowDocument(Resolver.Resolve<IDocumentService>().GetContentItemCorrespondingDocument("DOC-101", "1")));
            Viewer().CloseCommand.Execute(null);
            var menu = Resolver.Resolve<HamburgerViewContext>().Sections.SelectMany(s => s.MenuItems).First(i => Equals(i.CommandParameter, NavigationTypeKey.GoToMySelection));
            menu.Command.Execute(menu.CommandParameter);
            var mySelection = WaitFor<MySelectionFilterViewModel>(host);
            Tap(mySelection, mySelection.StoredDocumentsTitle);
            var stored = WaitFor<StoredDocumentsViewModel>(host);
            Assert.Equal(new[] { "Product brochure" }, stored.Items.Select(i => i.Text));
            stored.ShowItemCommand.Execute(stored.Items.Single());
            Assert.True(host.RunUntil(() => Viewer()?.FilePath != null, Wait), "the viewer shows no file");
            Assert.Equal(File.ReadAllBytes(Path.Combine(Root(), "stubs", "Backend", "data", "files", "doc-101.pdf")), File.ReadAllBytes(Viewer().FilePath));
            Viewer().CloseCommand.Execute(null);

            host.Wait(Resolver.Resolve<IPortfolioService>().CreatePortfolioAsync("Desk", "Stored"));
            Assert.True(host.RunUntil(() => Viewer() == null && AppSession.BoundModel == stored && !Resolver.Resolve<INavigator>().IsBusy, Wait), "the viewer does not close");
            stored.Items.Single().CheckCommand.Execute(null);
            stored.AddCommand.Execute(null);
            host.AddToPortfolio("Desk", stored);
            Assert.Equal(new[] { "Product brochure" }, host.PortfolioItems("Desk", 1));
            var desk = (PortfolioViewModel)AppSession.BoundModel;
            desk.Items.Single().CheckCommand.Execute(null);
            Assert.Contains(MenuAction.Share, desk.SelectMenuActions());
            // actions tapped while Edit still opens the editor are ignored: the rows stay closed until Edit ends
            desk.EditCommand.Execute(null);
            desk.SendEmailCommand.Execute(null);
            desk.ShareCommand.Execute(null);
            Assert.False(desk.ShowItemCommand.CanExecute(null), "the rows open while Edit still runs");
            WaitFor<PdfPageSelectorViewModel>(host);
        }

        /// <summary>
        /// A file that another app hands over is imported: the app shows the imported documents, which list it, and
        /// it opens in the viewer. Two more files handed over while the list is open show in it.
        /// </summary>
        [Fact]
        public void AFileGivenToTheAppIsImportedListedAndOpens()
        {
            using var host = AppSession.Start();
            string file = WritePdf("Offer.pdf", 2);
            host.Start(AndroidHost.IntentFor(null, file, new Dictionary<string, string>()));
            var imported = WaitFor<ImportedDocumentsViewModel>(host);
            Assert.Equal(new[] { "Offer" }, imported.Items.Select(i => i.Text));
            imported.ShowItemCommand.Execute(imported.Items.Single());
            Assert.True(host.RunUntil(() => Viewer()?.FilePath != null, Wait), "the viewer shows no file");
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Viewer().FilePath));
            Viewer().CloseCommand.Execute(null);

            Assert.True(host.RunUntil(() => Viewer() == null && AppSession.BoundModel == imported && !Resolver.Resolve<INavigator>().IsBusy, Wait), "the viewer does not close");
            foreach (string name in new[] { "Price list", "Terms" })
            {
                host.Start(AndroidHost.IntentFor(null, WritePdf(name + ".pdf", 1), new Dictionary<string, string>()));
                Assert.True(host.RunUntil(() => imported.Items.Any(i => i.Text == name), Wait), name + " is not listed");
            }
            Assert.Equal(new[] { "Offer", "Price list", "Terms" }, imported.Items.Select(i => i.Text).OrderBy(t => t));
            Assert.Same(imported, WaitFor<ImportedDocumentsViewModel>(host));
        }

        /// <summary>
        /// The PDF editor: an imported document's viewer "edit" lists its pages; the chosen ones go through the
        /// arrange and name steps into a new personal document that holds just those pages.
        /// </summary>
        [Fact]
        public void ChosenPagesBecomeANewPersonalDocument()
        {
            using var host = AppSession.Start();
            var navigator = Resolver.Resolve<INavigator>();
            host.Start(AndroidHost.IntentFor(null, WritePdf("Catalogue.pdf", 3), new Dictionary<string, string>()));
            var imported = WaitFor<ImportedDocumentsViewModel>(host);
            imported.ShowItemCommand.Execute(imported.Items.Single());
            Assert.True(host.RunUntil(() => Viewer()?.FilePath != null, Wait), "the viewer shows no file");
            Viewer().EditCommand.Execute(null);

            var selector = WaitFor<PdfPageSelectorViewModel>(host);
            Assert.Equal(3, selector.Pages.Count);
            // a page tile bound to another page follows that page alone
            var earlier = new VelbeVik.Services.Pdf.PdfPage();
            var tile = new VelbeVik.Controls.PdfEditor.PdfPageTile { BindingContext = earlier };
            tile.BindingContext = selector.Pages[1];
            earlier.Selected = true;
            Assert.False(tile.Selected, "the tile follows the page it was bound to before");
            selector.Pages[0].Selected = selector.Pages[2].Selected = true;
            selector.SaveCommand.Execute(null);
            WaitFor<PdfListViewModel>(host).AddNewPdfCommand.Execute(null);
            var name = WaitFor<EditPdfNameViewModel>(host);
            name.DocumentName = "Short catalogue";
            name.SaveCommand.Execute(null);

            Assert.True(host.RunUntil(() => Viewer()?.Title == "Short catalogue" && !navigator.IsBusy, Wait), "the new document is not shown");
            var created = Resolver.Resolve<ILocalDocumentService>().LocalDocuments().Single(d => d.Name == "Short catalogue");
            Assert.True(host.RunUntil(() => File.Exists(created.LocalPath), Wait), "no file written");
            using var written = UglyToad.PdfPig.PdfDocument.Open(created.LocalPath);
            Assert.Equal(2, written.NumberOfPages);
            Viewer().CloseCommand.Execute(null);
        }

        /// <summary>
        /// Sales mode from a portfolio of two sub-products, which it lists by their names: the start slide with the
        /// portfolio's name, a slide per sub-product, the end slide; Stop returns to the dashboard.
        /// </summary>
        [Fact]
        public void SalesModePresentsThePortfolioItems()
        {
            using var host = AppSession.Start();
            var navigator = Resolver.Resolve<INavigator>();
            var portfolios = Resolver.Resolve<IPortfolioService>();
            var visit = host.Wait(portfolios.CreatePortfolioAsync("Visit", "Customer"));
            foreach (string id in new[] { "1SDA000001", "1SDA000002" })
            {
                // what a sub-product's "add to My Selection" stores and adds
                var subProduct = host.Wait(Resolver.Resolve<IPisService>().GetSubProductAsync(id));
                host.Wait(Resolver.Resolve<ISubProductService>().Store(subProduct));
                host.Wait(portfolios.AddContentToPortfolioAsync(new PortfolioContentBO(null, subProduct.DisplayName, id, LinkedItemType.SubProduct, false, false,
                    PortfolioKind.NotSet, ContentType.ObjectData, false), visit));
            }
            host.Wait(navigator.ShowView(NavigationTypeKey.MySelectionList));
            Tap(WaitFor<MySelectionFilterViewModel>(host), "Visit");
            var portfolio = WaitFor<PortfolioViewModel>(host);
            Assert.Equal(new[] { "Circuit breaker 16A", "Circuit breaker 32A" }, Rows(host, portfolio, 2));
            portfolio.RunSalesModeCommand.Execute(null);

            Assert.True(host.RunUntil(() => host.MainPage is SalesPage && AppSession.BoundModel is SalesPageViewModel && !navigator.IsBusy, Wait), "no start slide");
            var sales = (SalesPageViewModel)host.MainPage.BindingContext;
            Assert.Equal("Visit", sales.PortfolioName);
            var slides = new List<string>();
            while (sales.GoRightCommand.CanExecute(null))
            {
                var shown = AppSession.BoundModel;
                sales.GoRightCommand.Execute(null);
                Assert.True(host.RunUntil(() => AppSession.BoundModel != shown && !navigator.IsBusy, Wait), "no next slide");
                slides.Add((AppSession.BoundModel as SubProductDetailViewModel)?.SubProductId ?? navigator.CurrentView.ToString());
            }
            Assert.Equal(new[] { "1SDA000001", "1SDA000002", nameof(NavigationTypeKey.PresentationEndSlide) }, slides);

            sales.StopSalesModeCommand.Execute(null);
            Assert.True(host.RunUntil(() => host.MainPage is DashboardPage && !navigator.IsBusy, Wait), "not back on the dashboard");
        }

        private static T WaitFor<T>(AndroidHost host) where T : class
        {
            Assert.True(host.RunUntil(() => AppSession.BoundModel is T && !Resolver.Resolve<INavigator>().IsBusy, Wait), "no " + typeof(T).Name + ", but " + AppSession.BoundModel);
            return (T)AppSession.BoundModel;
        }

        private static void Tap<T>(MenuActionViewModel<T> list, string text) where T : class
        {
            list.ShowItemCommand.Execute(list.Items.First(i => i.Text == text));
        }

        /// <summary>The portfolio's rows once it shows as many as expected.</summary>
        private static IList<string> Rows(AndroidHost host, PortfolioViewModel portfolio, int count)
        {
            Assert.True(host.RunUntil(() => portfolio.Items.Count() == count, Wait), "the portfolio shows " + portfolio.Items.Count() + " rows");
            return portfolio.Items.Select(i => i.Text).ToList();
        }

        private static MediaViewModel Viewer() =>
            Resolver.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage.Navigation.ModalStack.LastOrDefault()?.BindingContext as MediaViewModel;

        private static string Root()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "VelbeVik.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            return root;
        }

        private static string WritePdf(string name, int pages)
        {
            string file = Path.Combine(Directory.CreateDirectory(AppSession.NewDataDir("files")).FullName, name);
            using (var builder = new PdfDocumentBuilder())
            {
                for (int i = 0; i < pages; i++)
                {
                    builder.AddPage(PageSize.A4);
                }
                File.WriteAllBytes(file, builder.Build());
            }
            return file;
        }

        /// <summary>What the app keeps of a sign-in (HandleLogin): the token and the user.</summary>
        private static void SignIn(AndroidHost host, string token, int userId)
        {
            host.Wait(Resolver.Resolve<IAuthenticationManager>().SaveLoginData(new LoginResult
            {
                ClientAuthenticationToken = token, UserId = userId, FullUsername = "Ben Partner", Username = "ben@partner.example"
            }));
        }
    }
}
