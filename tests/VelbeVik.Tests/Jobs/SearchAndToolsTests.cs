using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Android.Content;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SkiaSharp;
using Stubs.Android;
using Stubs.AndroidHost;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Controls.TopBar;
using VelbeVik.Navigator;
using VelbeVik.Pages.Browser;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.EFinder;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.SubViews.Hamburger;
using VelbeVik.SubViews.Others;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.SubViews.PriceList;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Products.SubProduct;
using VelbeVik.SubViews.Tools;
using VelbeVik.Tests.FirstRun;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace VelbeVik.Tests.Jobs
{
    /// <summary>Search, E-Finder, barcode scanner, price list and My Tools, each reached from the dashboard.</summary>
    public class SearchAndToolsTests
    {
        private static IEnumerable<Element> Tree(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        /// <summary>Taps the dashboard tile of the key and waits for the screen's view model.</summary>
        private static T TapTile<T>(AndroidHost host, NavigationTypeKey key)
        {
            var stack = Tree(host.MainPage).OfType<ButtonStack<ShortcutsButton>>()
                .Single(s => ((IEnumerable<BaseStackButtonItem>)s.BindingContext).OfType<ShortcutsButtonItem>().Any(i => i.NavigationKey == key));
            stack.SelectedCommand.Execute(((IEnumerable<BaseStackButtonItem>)stack.BindingContext).OfType<ShortcutsButtonItem>().First(i => i.NavigationKey == key));
            Assert.True(host.RunUntil(() => AppSession.BoundModel is T && !Resolver.Resolve<INavigator>().IsBusy, TimeSpan.FromSeconds(30)), "no " + typeof(T).Name);
            return (T)AppSession.BoundModel;
        }

        /// <summary>Types the text into the top bar's search box.</summary>
        private static void Type(AndroidHost host, string text) => Tree(host.MainPage).OfType<DashboardTopBar>().Single().SearchHeader.SetText(text);

        /// <summary>
        /// The menu's search: a term lists the stored products, content and documents that hold it (a "-" word leaves out
        /// those that hold that word); online, the sub-products group counts the backend's hits and opens them; a term
        /// that nothing holds shows the "no results" placeholder; an empty term lists nothing.
        /// </summary>
        [Fact]
        public void SearchListsLocalAndOnlineHits()
        {
            using var host = AppSession.Start();
            var menuItem = Resolver.Resolve<HamburgerViewContext>().Sections.SelectMany(s => s.MenuItems).Single(i => i.Text == "Main_SearchButton_Title");
            menuItem.Command.Execute(menuItem.CommandParameter);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is FullTextSearchViewModel && !Resolver.Resolve<INavigator>().IsBusy, TimeSpan.FromSeconds(30)), "no search");
            var search = (FullTextSearchViewModel)AppSession.BoundModel;
            List<string> Hits() => search.ViewItems.OfType<SearchViewItem>().Select(i => i.Text).OrderBy(t => t).ToList();

            // The online search follows the local one; the view shows its "no results" placeholder when it ends without
            // hits and nothing local was found.
            bool? online = null;
            EventHandler<bool> onlineEnded = (sender, hits) => online = hits;
            search.RemoteUpdateEnded += onlineEnded;

            Type(host, "switch");
            Assert.True(host.RunUntil(() => online != null, TimeSpan.FromSeconds(30)), "no search");
            Assert.Equal(new[] { "Product brochure", "Switches", "Wall switch", "Water treatment" }, Hits());
            // The user adds a document and a product hit to My Selection, in a portfolio made there with "+".
            var navigator = Resolver.Resolve<INavigator>();
            search.ViewItems.OfType<SearchViewItem>().Where(i => i.Text == "Product brochure" || i.Text == "Wall switch").ToList().ForEach(i => i.CheckCommand.Execute(null));
            search.AddCommand.Execute(null);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is MySelectionFilterViewModel && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "My Selection is not adding");
            ((MySelectionFilterViewModel)AppSession.BoundModel).AddItemCommand.Execute(null);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is PortfolioDraftViewModel && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no new portfolio");
            ((PortfolioDraftViewModel)AppSession.BoundModel).SavePortfolioCommand.Execute(new PortfolioDraftItem { Name = "Found" });
            Assert.True(host.RunUntil(() => AppSession.BoundModel == search && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "not back in the search");

            // A leading "-" excludes a word: the same term without the brochure.
            online = null;
            Type(host, "-brochure switch");
            Assert.True(host.RunUntil(() => online != null, TimeSpan.FromSeconds(30)), "no search");
            Assert.Equal(new[] { "Switches", "Wall switch", "Water treatment" }, Hits());

            online = null;
            Type(host, "zzzz");
            Assert.True(host.RunUntil(() => online != null, TimeSpan.FromSeconds(30)), "no search");
            Assert.False(online);
            Assert.False(search.HasLocalItems);

            Type(host, "");
            Assert.True(host.RunUntil(() => search.ViewItems.Count == 0, TimeSpan.FromSeconds(30)), "an empty term lists");

            Type(host, "breaker");
            Assert.True(host.RunUntil(() => search.ViewItems.OfType<DownloadableSearchGroupViewItem>().SingleOrDefault()?.Count == 2, TimeSpan.FromSeconds(30)), "no online count");
            search.ViewItems.OfType<DownloadableSearchGroupViewItem>().Single().ItemClickCommand.Execute(null);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is SearchShowMoreViewModel more && more.ViewItems.Count == 2 && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no online hits");
            var more = (SearchShowMoreViewModel)AppSession.BoundModel;
            Assert.Equal(new[] { "Circuit breaker 16A", "Circuit breaker 32A" }, more.ViewItems.Select(i => i.Text));
            // An online sub-product goes into the same portfolio, picked in My Selection; the portfolio lists all three.
            more.ViewItems.First().CheckCommand.Execute(null);
            more.AddCommand.Execute(null);
            host.AddToPortfolio("Found", more);
            Assert.Equal(new[] { "Circuit breaker 16A", "Product brochure", "Wall switch" }, host.PortfolioItems("Found", 3).OrderBy(t => t));
            GC.KeepAlive(onlineEnded);
            // The list's progress bar animates for as long as it lives, and the host waits for an idle main loop at its end.
            Tree(host.MainPage).OfType<ConnectProgressBar>().ToList().ForEach(p => p.CancelAnimation());
        }

        /// <summary>
        /// The E-Finder tile shows for the user's country (GB), whose config the backend enables; a known part number
        /// lists the backend's distributors of it in that country, an unknown one lists none.
        /// </summary>
        [Fact]
        public void EFinderListsTheDistributorsOfAKnownPart()
        {
            using var host = AppSession.Start();
            var efinder = TapTile<EFinderSearchViewModel>(host, NavigationTypeKey.EFinder);

            // Each search hands the list a new collection.
            var shown = efinder.EFinders;
            Type(host, "1SDA000001");
            Assert.True(host.RunUntil(() => efinder.EFinders != shown, TimeSpan.FromSeconds(30)), "no search");
            Assert.Equal(new[] { "Northern Electrical", "Thames Wholesale" }, efinder.EFinders.Select(e => e.Distributor));
            Assert.Equal("https://shop.thames-wholesale.example/cart?part=1SDA000001", efinder.EFinders[1].CartURL);

            shown = efinder.EFinders;
            Type(host, "9ZZZ999999");
            Assert.True(host.RunUntil(() => efinder.EFinders != shown, TimeSpan.FromSeconds(30)), "no search");
            Assert.Empty(efinder.EFinders);
        }

        /// <summary>
        /// The scanner tile starts the camera; a frame that shows a sub-product's EAN-13 opens that sub-product's detail,
        /// as the backend's barcode lookup gives it; back on the scanner, the camera is on again.
        /// </summary>
        [Fact]
        public void ScannerOpensTheSubProductOfAScannedCode()
        {
            using var host = AppSession.Start();
            TapTile<BarcodeScannerViewModel>(host, NavigationTypeKey.Scanner);
            var camera = Tree(host.MainPage).OfType<ZXingScannerView>().Single();

            var image = new BarcodeWriterPixelData { Format = BarcodeFormat.EAN_13, Options = new EncodingOptions { Width = 400, Height = 160, Margin = 20 } }
                .Write("4000000000013");
            using var frame = new SKBitmap(image.Width, image.Height, SKColorType.Bgra8888, SKAlphaType.Premul);
            Marshal.Copy(image.Pixels, 0, frame.GetPixels(), image.Pixels.Length);
            // After Back from the detail the scanner reads frames again.
            for (int scan = 0; scan < 2; scan++)
            {
                Assert.Equal("4000000000013", camera.ProcessFrame(frame)?.Text);
                Assert.True(host.RunUntil(() => AppSession.BoundModel is SubProductDetailViewModel detail && detail.SubProductId == "1SDA000001",
                    TimeSpan.FromSeconds(30)), "no detail of the scanned sub-product");
                host.Shows<SubProductDetailViewModel>();
                Resolver.Resolve<TopBarViewModel>().GoBackCommand.Execute(null);
                host.Shows<BarcodeScannerViewModel>();
            }
        }

        /// <summary>
        /// The price list tile lists the backend's price rows; the keyword and the group picker filter them; the Excel
        /// download opens the backend's price file address of the stored data version outside the app (a start with no
        /// content update); a row opens the detail of its sub-product.
        /// </summary>
        [Fact]
        public void PriceListListsFiltersAndDownloadsTheBackendsPrices()
        {
            using var host = AppSession.Start();
            var prices = TapTile<PriceListViewModel>(host, NavigationTypeKey.PriceList);
            Assert.Equal(new[] { "2CKA000101", "2CKA000102", "2CKA000103" }, prices.PriceListItems.Select(p => p.Item.ProductId));

            prices.KeyWord = "Wall";
            prices.SearchCommand.Execute(null);
            Assert.Equal(new[] { "2CKA000101", "2CKA000102" }, prices.PriceListItems.Select(p => p.Item.ProductId));
            prices.GroupPickerSelectedIndex = prices.GroupPickerItems.ToList().IndexOf("Switches");
            Assert.Equal(new[] { "2CKA000101" }, prices.PriceListItems.Select(p => p.Item.ProductId));

            var opened = new List<string>();
            Action<Intent> external = intent => opened.Add(intent.Data?.ToString());
            AndroidSystem.ExternalIntent += external;
            try
            {
                prices.DownloadExcelCommand.Execute(null);
            }
            finally
            {
                AndroidSystem.ExternalIntent -= external;
            }
            Assert.Equal(AppSession.Backend.BaseUrl + "7/ProductPricesFile/GB-en", Assert.Single(opened));

            // What the row's tap does: its product code goes to the command.
            var row = prices.PriceListItems.Single();
            row.ShowCommand.Execute(row.Item.ProductId);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is SubProductDetailViewModel detail && detail.SubProductId == "2CKA000101",
                TimeSpan.FromSeconds(30)), "no detail of the row's sub-product");
        }

        /// <summary>The My Tools tile lists the backend's tools; a tool opens the in-app browser on its address.</summary>
        [Fact]
        public void MyToolsListsTheToolsAndOpensOneInTheBrowser()
        {
            using var host = AppSession.Start();
            var tools = TapTile<MyToolsViewModel>(host, NavigationTypeKey.ToolsPage);
            var items = tools.ToolGroups.SelectMany(g => g).ToList();
            Assert.Equal(new[] { "Selector", "Energy calculator" }, items.Select(t => t.Title));

            items[1].RunToolCommand.Execute(items[1].ToolItem);
            var modals = Application.Current.MainPage.Navigation.ModalStack;
            Assert.True(host.RunUntil(() => modals.LastOrDefault()?.BindingContext is BrowserPageViewModel browser
                && browser.Address == "https://tools.example/energy", TimeSpan.FromSeconds(30)), "no browser on the tool's address");
            // Closed as the user does; the page's progress animation runs until then.
            ((BrowserPageViewModel)modals.Last().BindingContext).GoBackCommand.Execute(null);
            Assert.True(host.RunUntil(() => modals.Count == 0, TimeSpan.FromSeconds(30)), "the browser stays open");
        }
    }
}
