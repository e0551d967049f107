using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Stubs.Android;
using Stubs.AndroidHost;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.TopBar;
using VelbeVik.Navigator;
using VelbeVik.Pages.Base;
using VelbeVik.Pages.Browser;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.Application;
using VelbeVik.SubViews.BirdsEye;
using VelbeVik.SubViews.Business;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.Hamburger;
using VelbeVik.SubViews.Industry;
using VelbeVik.SubViews.LifecycleManagement;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Products.Partners;
using VelbeVik.SubViews.Products.SubProduct;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Tests.FirstRun;
using Xunit;

namespace VelbeVik.Tests.Jobs
{
    /// <summary>
    /// The product screens on the backend's data, from the dashboard's tiles and the menu, as a user who is not
    /// signed in (country GB).
    /// </summary>
    public class ProductsTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// My Products (tile): the families and their products; the product page lists its document, training and
        /// tool, opens the document, shares by mail and opens the configurator with the product's number.
        /// </summary>
        [Fact]
        public void MyProductsListsFamiliesAndProductsAndTheProductActionsReachTheirServices()
        {
            using var host = AppSession.Start();
            var offering = Tile<OfferingViewModel>(host, NavigationTypeKey.OfferingPage);
            Assert.Equal(new[] { "Switches", "Circuit protection" }, offering.Sections.Select(s => s.Title));
            Assert.Equal(new[] { "Wall switch", "Weatherproof socket" }, offering.Sections[0].SubSections.Select(s => s.Title));
            Assert.Equal(new[] { "Miniature circuit breaker", "Motor protection breaker" }, offering.Sections[1].SubSections.Select(s => s.Title));

            var product = Product(host, offering);
            Assert.Equal("Switch basics", product.Trainings.Single().Title);
            Assert.Equal("Selector", product.Tools.Single().Title);
            var document = product.Highlights.Single(h => h.Title == "Product brochure");
            document.OpenCommand.Execute(document.CommandParameter);
            Assert.True(host.RunUntil(() => Modal<MediaViewModel>()?.Title == "Product brochure", Timeout), "the document did not open");

            var mails = Intents(() => product.ShareCommand.Execute(null), host);
            Assert.Equal("Wall switch", mails.Single().GetStringExtra(Intent.ExtraSubject));
            product.ConfigureProductCommand.Execute(null);
            Assert.True(host.RunUntil(() => Modal<BrowserPageViewModel>()?.Address == AppSession.Backend.BaseUrl + "services/configurator/GB-en/9AAC100109", Timeout), "no configurator");
        }

        /// <summary>
        /// My Industry (menu): the industries without the IA service, their segments, a segment's products; one opens;
        /// an industry's All products opens its products page and lists the parameter data configurations below its segments.
        /// </summary>
        [Fact]
        public void MyIndustryListsIndustriesSegmentsAndTheirProducts()
        {
            using var host = AppSession.Start();
            var industry = Menu<MyIndustryStickyHeaderViewModel>(host, NavigationTypeKey.GoToMyIndustry);
            Assert.Equal(new[] { "Buildings", "Water and wastewater" }, industry.Sections.Select(s => s.Title));
            Assert.Equal(new[] { "Pumping stations", "Treatment plants" }, industry.Sections[1].SubSections.Take(2).Select(s => s.Title));

            industry.SelectedSection = industry.Sections[0];
            industry.ShowThirdLevelCommand.Execute(industry.Sections[0].SubSections[0].Element);
            var segment = Pane<ProductLineViewModel>(host);
            Assert.Equal("Wiring devices and sockets for homes", segment.Element.Description);
            Assert.Equal(new[] { "Wall switch", "Weatherproof socket" }, segment.Element.SubItems.Select(p => p.Title));
            segment.ShowProductCommand.Execute(segment.Element.SubItems[1]);
            Assert.True(host.RunUntil(() => (segment.ProductContext as ProductViewModel)?.ProductCid == "9AAC100111C", Timeout), "the product did not open");

            // The industry's All products entry opens the industry's products page and lists its configurations.
            var allProducts = industry.Sections[0].SubSections.Last();
            industry.ShowThirdLevelCommand.Execute(allProducts.Element);
            Assert.Equal("Buildings", Pane<IndustryViewModel>(host, p => p.Element == allProducts.Element).Element.Parent.Title);
            Assert.Equal(new[] { "Office floor board", "Tenant metering board" }, allProducts.SubSections.Select(s => s.Title));
        }

        /// <summary>My Business (tile): the businesses; one opens its page in the browser.</summary>
        [Fact]
        public void MyBusinessListsTheBusinessesAndOpensOneInTheBrowser()
        {
            using var host = AppSession.Start();
            var business = Tile<MyBusinessViewModel>(host, NavigationTypeKey.BusinessesPage);
            Assert.Equal(new[] { "Distributors", "Panel builders" }, business.Element.SubItems.Select(b => b.Title));

            var item = business.Element.SubItems[1];
            business.ShowBusinessCommand.Execute(new MyBusinessButtonStackItem { Title = item.Title, ContentLink = item.ContentLink, ContentKey = item.ContentKey, ContentItem = item.ContentItem });
            Assert.True(host.RunUntil(() => Modal<BrowserPageViewModel>()?.Address == "https://business.example/panel-builders", Timeout), "no business page");

            // A business page given an additional description lays it out in the phone's column (the stand-in
            // measures no text, so its height is not known).
            var page = new BusinessSingleItemView { BindingContext = new BusinessModel { Title = item.Title, Subtitle = "Partners", AdditionalDescription = "Certified to build our panels" } };
            page.GoodMeasure(360, 2000);
            var description = page.Children.OfType<BusinessTextWithLineView>().Single();
            Assert.True(description.Bounds.Width > 0, $"the description is at {description.Bounds}");
        }

        /// <summary>Services (menu): install base with its items and their service solutions, the service offerings.</summary>
        [Fact]
        public void ServicesListInstallBaseAndServiceOfferings()
        {
            using var host = AppSession.Start();
            var services = Menu<MyServicesViewModel>(host, NavigationTypeKey.GoToService);
            Assert.Equal(3, services.Sections.Count);
            Assert.Equal(new[] { "Panel retrofit", "Breaker modernisation" }, services.Sections[0].SubSections.Select(s => s.Title));

            var installBase = Section<InstallBaseViewModel>(host, services, 0);
            Assert.Equal(new[] { "Retrofit", "Condition monitoring" }, installBase.ServiceSolutions);
            services.ShowThirdLevelCommand.Execute(services.Sections[0].SubSections[0].Element);
            Assert.Equal(new[] { "Retrofill", "Life extension" }, Pane<InstallBaseViewModel>(host, i => i.Element.Title == "Panel retrofit").ServiceSolutions);

            var offerings = Section<ServiceOfferingViewModel>(host, services, 1);
            Assert.Equal(new[] { "Preventive maintenance", "Spare parts service" }, offerings.Element.SubItems.Select(s => s.Title));
        }

        /// <summary>Lifecycle (Services' third section): the product lines and their products' states; the download opens the configured document.</summary>
        [Fact]
        public void LifecycleListsProductLinesAndTheirProducts()
        {
            using var host = AppSession.Start();
            var services = Menu<MyServicesViewModel>(host, NavigationTypeKey.GoToService);
            var lifecycle = Section<LifecycleManagementViewModel>(host, services, 2);
            Assert.True(host.RunUntil(() => lifecycle.ResultsCount == 4, Timeout), $"results: {lifecycle.ResultsCount}");
            lifecycle.GroupResults = true;
            Assert.True(host.RunUntil(() => lifecycle.Results is IReadOnlyList<VelbeVik.Services.Lifecycle.LifecycleItemGroup>, Timeout), "no groups");

            var lines = lifecycle.Results.Cast<VelbeVik.Services.Lifecycle.LifecycleItemGroup>().ToList();
            Assert.Equal(new[] { "Low voltage breakers", "Wiring accessories" }, lines.Select(l => l.Name));
            Assert.Equal(new[] { "MCB 1P B16", "MCB 3P C32" }, lines[0].Select(i => i.MainType));
            Assert.Equal("Compact breakers", lines[0][0].Family);
            Assert.Equal(VelbeVik.Services.Lifecycle.LifecycleStatus.Classic, lines[0][0].Ranges.First().Status);

            lifecycle.DownloadPdfCommand.Execute(null);
            Assert.True(host.RunUntil(() => Modal<MediaViewModel>()?.Title == "Installation manual", Timeout), "the lifecycle document did not open");
        }

        /// <summary>
        /// Sub-products of a product: the links from the backend, a detail with its attributes, price and comments, the
        /// comments list; the filter lists them all, narrows them by keyword and by an attribute's value, and opens another.
        /// </summary>
        [Fact]
        public void SubProductsWalkFromLinksToDetailPriceAndCommentsAndThroughTheFilter()
        {
            using var host = AppSession.Start();
            var offering = Tile<OfferingViewModel>(host, NavigationTypeKey.OfferingPage);
            var product = Product(host, offering);
            product.LoadSubProductLinksCommand.Execute(null);
            Assert.True(host.RunUntil(() => product.SubProductLinkItems != null, Timeout), "no links");
            Assert.Equal(new[] { "Circuit breaker 16A", "Circuit breaker 32A" }, product.SubProductLinkItems.Select(l => l.DisplayName));

            product.ShowSubProductCommad.Execute(product.SubProductLinkItems[0]);
            var detail = Shown<SubProductDetailViewModel>(host);
            Assert.Equal("1SDA000001", detail.SubProductId);
            Assert.Equal(3, detail.AttribGroups.Count());
            host.Wait(detail.GetSubProductPrice());
            Assert.Equal("EUR19.90", detail.Price);
            Assert.Equal(2, detail.ProductCommentInfo.CommentsCount);
            detail.GoToCommentsListCommand.Execute(null);
            Assert.Equal(new[] { "Works well", "Hard to mount on an old rail" }, Shown<SubProductCommentsListViewModel>(host).ViewItems.Select(c => c.Comment));

            product.ShowSubProductFilterCommand.Execute(null);
            var filter = Shown<SubProductFilterViewModel>(host);
            Assert.True(host.RunUntil(() => filter.SubProductItems?.Count == 2, Timeout), "the filter lists no sub-products");
            Assert.Equal(new[] { "1SDA000001" }, Filtered(host, filter, () => { filter.KeyWord = "16A"; filter.SearchSubProductCommand.Execute(null); }));
            Assert.Equal(2, Filtered(host, filter, () => { filter.KeyWord = ""; filter.SearchSubProductCommand.Execute(null); }).Count);
            filter.SelectAttribCommand.Execute(filter.AttribItems.Single(a => a.Attribute.Code == "Curve").Attribute);
            Assert.True(host.RunUntil(() => filter.AttribValueItems?.Count == 2, Timeout), "no values of the curve");
            Assert.Equal(new[] { "1SDA000002" }, Filtered(host, filter, () => filter.SelectAttribValueCommand.Execute("C")));
            filter.OpenSubProductDetailCommand.Execute(filter.SubProductItems[0].SubProductId);
            Assert.True(host.RunUntil(() => (AppSession.BoundModel as SubProductDetailViewModel)?.SubProductId == "1SDA000002", Timeout), "no second detail");
        }

        /// <summary>
        /// Partners of a product in GB, nearest first to the position that the GPS gives (Manchester); all partners
        /// list the same; mailing or calling a partner reaches the mail app or the dialer.
        /// </summary>
        [Fact]
        public void PartnersOfAProductAreTheNearestOnesAndCanBeMailedAndCalled()
        {
            using var host = AppSession.Start();
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("Geolocator.Latitude", "53.48");
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("Geolocator.Longitude", "-2.24");
            var offering = Tile<OfferingViewModel>(host, NavigationTypeKey.OfferingPage);
            var product = Product(host, offering);
            product.LoadPartnersCommand.Execute(null);
            Assert.True(host.RunUntil(() => product.Partners != null, Timeout), "no partners");
            var nearest = new[] { "Pennine Wholesale", "Thames Electrical", "Clyde Controls" };
            Assert.Equal(nearest, product.Partners.Select(p => p.Item.Name));

            product.ShowMorePartnersCommand.Execute(null);
            var partners = Shown<PartnersViewModel>(host);
            Assert.Equal(nearest, partners.ViewItems.Select(p => p.Item.Name));
            var mails = Intents(() => partners.ViewItems.First().SendEmailDelegateCommand.Execute(null), host);
            Assert.Equal(new[] { "orders@pennine.example" }, mails.Single().GetStringArrayExtra(Intent.ExtraEmail));
            Assert.Equal("VelbeVik Request", mails.Single().GetStringExtra(Intent.ExtraSubject));
            var calls = Intents(() => partners.ViewItems.First().CallDelegateCommand.Execute(null), host);
            Assert.Equal("tel:+441610000000", calls.Single().DataString);
        }

        /// <summary>A-Z (My Products' selector): the products by initial; two of them are sent by mail, one opens.</summary>
        [Fact]
        public void AToZListsTheProductsByInitialAndMailsTheChosenOnes()
        {
            using var host = AppSession.Start();
            Tile<OfferingViewModel>(host, NavigationTypeKey.OfferingPage);
            var az = Selector<AZViewModel>(host, NavigationTypeKey.AToZTab);
            Assert.Equal(new[] { "M", "W" }, az.ViewItems.Select(g => g.Name));
            Assert.Equal(new[] { "Wall switch", "Weatherproof socket" }, az.ViewItems[1].Children.Select(c => c.Text));

            az.AddToSelectedCommand.Execute(az.ViewItems[0].Children[0]);
            az.AddToSelectedCommand.Execute(az.ViewItems[1].Children[0]);
            var mails = Intents(() => az.SendEmailCommand.Execute(null), host);
            var text = mails.Single().GetStringExtra(Intent.ExtraText);
            Assert.Contains("Miniature circuit breaker", text);
            Assert.Contains("Wall switch", text);

            az.ShowItemCommand.Execute(az.ViewItems[1].Children[1]);
            Assert.Equal("9AAC100111C", Pane<ProductViewModel>(host).ProductCid);
        }

        /// <summary>Bird's-eye view (My Products' selector): the GB categories and their applications; one opens its product.</summary>
        [Fact]
        public void BirdsEyeListsTheCountrysCategoriesAndTheirApplications()
        {
            using var host = AppSession.Start();
            Tile<OfferingViewModel>(host, NavigationTypeKey.OfferingPage);
            var birdsEye = Selector<BirdsEyeViewModel>(host, NavigationTypeKey.QuickAccessTab);
            Assert.Equal(new[] { "Homes", "Industry" }, birdsEye.Categories.Select(c => c.Title));
            var applications = birdsEye.Categories.Last().SubItems;
            Assert.Equal(new[] { "Feeder protection", "Motor feeders" }, applications.Select(a => a.Title));
            Assert.Equal(new[] { "9AAC200201C", "9AAC200202C" }, applications.Select(a => a.ContentItem.ApplicationDetails.ConnectedProductCid));

            birdsEye.ShowCategoryContentCommand.Execute(applications[1]);
            Assert.Equal("9AAC200202C", Pane<ProductViewModel>(host).ProductCid);
        }

        /// <summary>The sub-products that the filter lists once the step has changed its list.</summary>
        private static List<string> Filtered(AndroidHost host, SubProductFilterViewModel filter, Action step)
        {
            var before = filter.SubProductItems;
            step();
            Assert.True(host.RunUntil(() => filter.SubProductItems != before, Timeout), "the filter's list did not change");
            return filter.SubProductItems.Select(i => i.SubProductId).ToList();
        }

        private static T Shown<T>(AndroidHost host)
        {
            Assert.True(host.RunUntil(() => AppSession.BoundModel is T && !Resolver.Resolve<INavigator>().IsBusy, Timeout), "not shown: " + typeof(T).Name);
            return (T)AppSession.BoundModel;
        }

        /// <summary>What the dashboard's tile does.</summary>
        private static T Tile<T>(AndroidHost host, NavigationTypeKey key)
        {
            ((StandardDashboardViewModel)AppSession.BoundModel).OpenRootWithNavigationTypeKey(key);
            return Shown<T>(host);
        }

        /// <summary>What the menu's item does.</summary>
        private static T Menu<T>(AndroidHost host, NavigationTypeKey key)
        {
            var item = Resolver.Resolve<HamburgerViewContext>().Sections.SelectMany(s => s.MenuItems).Single(i => Equals(i.CommandParameter, key));
            item.Command.Execute(item.CommandParameter);
            return Shown<T>(host);
        }

        /// <summary>What My Products' selector (under the top bar) does.</summary>
        private static T Selector<T>(AndroidHost host, NavigationTypeKey key)
        {
            Find<DashboardTopBar>(Page).Selector.SelectionCommand.Execute(key);
            return Shown<T>(host);
        }

        private static ModePage Page => (ModePage)Resolver.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage;

        private static T Find<T>(Xamarin.Forms.Element element) where T : class =>
            element as T ?? ((Xamarin.Forms.IElementController)element).LogicalChildren.Select(Find<T>).FirstOrDefault(c => c != null);

        /// <summary>The binding context of the sticky header's content pane, once it is a T (that matches).</summary>
        private static T Pane<T>(AndroidHost host, Func<T, bool> matches = null) where T : class
        {
            T pane = null;
            Assert.True(host.RunUntil(() => (pane = (Page.CurrentView as IStickyHeaderContainer)?.CurrentView?.BindingContext as T) != null && (matches?.Invoke(pane) ?? true) && !Resolver.Resolve<INavigator>().IsBusy, Timeout), "no pane: " + typeof(T).Name);
            return pane;
        }

        /// <summary>A tap on the sticky header's section.</summary>
        private static T Section<T>(AndroidHost host, StickyHeaderViewModelBase header, int index) where T : class
        {
            header.SelectedSection = header.Sections[index];
            header.ShowSecondLevelCommand.Execute(null);
            return Pane<T>(host);
        }

        /// <summary>A tap on My Products' first product (Switches, Wall switch).</summary>
        private static ProductViewModel Product(AndroidHost host, OfferingViewModel offering)
        {
            offering.SelectedSection = offering.Sections[0];
            offering.ShowThirdLevelCommand.Execute(offering.Sections[0].SubSections[0].Element);
            return Pane<ProductViewModel>(host);
        }

        /// <summary>The binding context of the topmost modal page, when it is a T.</summary>
        private static T Modal<T>() where T : class => Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()?.BindingContext as T;

        /// <summary>The intents that go to other apps (mail, dialer, browser) while the action runs.</summary>
        private static List<Intent> Intents(Action action, AndroidHost host)
        {
            var intents = new List<Intent>();
            Action<Intent> keep = intents.Add;
            AndroidSystem.ExternalIntent += keep;
            try
            {
                action();
                host.RunUntil(() => intents.Any(), Timeout);
            }
            finally
            {
                AndroidSystem.ExternalIntent -= keep;
            }
            return intents;
        }
    }
}
