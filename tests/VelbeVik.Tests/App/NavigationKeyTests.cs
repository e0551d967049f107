using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Controls.TopBar;
using VelbeVik.Navigator;
using VelbeVik.Pages.Base;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Training;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.SubViews.Hamburger;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Tests.FirstRun;
using Xamarin.Forms;
using Xunit;

namespace VelbeVik.Tests.App
{
    public class NavigationKeyTests
    {
        /// <summary>
        /// From the dashboard: a product (content type Product) opens; the menu's My Products opens the sticky header
        /// with its content pane; a training's details open as a modal; the top bar's search button opens the search
        /// with the search box.
        /// </summary>
        [Fact]
        public void MenuModalAndSearchTapsReachTheirScreens()
        {
            using var host = AppSession.Start();
            var navigator = Resolver.Resolve<INavigator>();
            var page = (ModePage)Resolver.Resolve<ICurrentNavigablePageHolder>().CurrentNavigablePage;

            // a product of the content tables, opened by its element as a search result or My Selection opens it
            var product = host.Wait(Task.Run(() => Resolver.Resolve<INavigationElementService>().GetForContentKey("9AAC100109C", true, false)));
            host.Wait(navigator.ShowView(product, true));
            Assert.IsType<ProductViewModel>(AppSession.BoundModel);

            var myProducts = Resolver.Resolve<HamburgerViewContext>().Sections.SelectMany(s => s.MenuItems)
                .Single(i => Equals(i.CommandParameter, NavigationTypeKey.GoToMyPortfolio) || Equals(i.CommandParameter, NavigationTypeKey.GoToMyOffering));
            myProducts.Command.Execute(myProducts.CommandParameter);
            Assert.True(host.RunUntil(() => navigator.InStickyHeader && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no sticky header");
            Assert.IsType<OfferingContentViewModel>(((IStickyHeaderContainer)page.CurrentView).CurrentView.BindingContext);

            // what the dashboard's training tile (DashboardGenericEventButton) does when tapped
            host.Wait(navigator.ShowModal(NavigationTypeKey.TrainingDetail, new TrainingItem { ConnectTrainingId = "T-1", Title = "Switch basics" }));
            Assert.True(navigator.IsInModal, "no modal");
            Assert.IsType<TrainingDetailsViewModel>(((ModePage)page.Navigation.ModalStack.Last()).CurrentView.BindingContext);
            host.Wait(navigator.CloseModal());

            Resolver.Resolve<TopBarViewModel>().ShowSearchViewCommand.Execute(null);
            Assert.True(host.RunUntil(() => AppSession.BoundModel is FullTextSearchViewModel && !navigator.IsBusy, TimeSpan.FromSeconds(30)), "no search");
            Assert.True(Find<DashboardTopBar>(page).SearchMode, "no search box");
        }

        /// <summary>
        /// The keys that the compiled code of 003, 004 and 005 passes to the navigator and that need a route of their
        /// own: every NavigationTypeKey named outside a comparison or case label (the factory, the enum and the
        /// Navigator that the program does not use left aside), less the ones in the lists below.
        /// </summary>
        public static IEnumerable<NavigationTypeKey> NavigatedKeys()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "VelbeVik.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            var key = new Regex(@"(?<!(==|!=)\s*|case\s+)\bNavigationTypeKey\.(\w+)\b(?!\s*(==|!=))");
            return new[] { "VelbeVik/VelbeVik.csproj", "VelbeVik.Android/VelbeVik.Android.csproj", "VelbeVik.Services/VelbeVik.Services.csproj" }
                .SelectMany(project => CompiledFiles(Path.Combine(root, project)))
                .Where(file => !new[] { "NavigationTypeKey.cs", "NavigationViewFactory.cs", "Navigator.cs" }.Contains(Path.GetFileName(file)))
                .SelectMany(File.ReadLines)
                .Where(line => !line.TrimStart().StartsWith("//"))
                .SelectMany(line => key.Matches(line).Select(m => Enum.Parse<NavigationTypeKey>(m.Groups[2].Value)))
                .Except(NoScreen).Except(ShownByTheElement).Except(ScreensTheProgramLacks)
                .Distinct();
        }

        /// <summary>
        /// Keys that mark "no screen": the navigator's and sticky headers' placeholders, and the dashboard tiles that
        /// only open their URL (the grids skip Navigation and None; Browser goes to the navigator's browser core).
        /// </summary>
        private static readonly NavigationTypeKey[] NoScreen =
        {
            NavigationTypeKey.Initial, NavigationTypeKey.Default, NavigationTypeKey.NullView,
            NavigationTypeKey.Navigation, NavigationTypeKey.None, NavigationTypeKey.Browser
        };

        /// <summary>
        /// Keys passed with a NavigationElement whose content type picks the screen (the factory's content types).
        /// </summary>
        private static readonly NavigationTypeKey[] ShownByTheElement =
        {
            NavigationTypeKey.SubNavigation, NavigationTypeKey.ProductMap, NavigationTypeKey.ContractElement,
            NavigationTypeKey.MyServicesLifecycle, NavigationTypeKey.MyLifeCycleSubStage, NavigationTypeKey.SingleProduct,
            NavigationTypeKey.StickyHeaderContent, NavigationTypeKey.BrowserHeader, NavigationTypeKey.DocumentMasterView,
            NavigationTypeKey.VideoView, NavigationTypeKey.IntroductionView, NavigationTypeKey.GalleryView,
            NavigationTypeKey.ReferenceCodeView, NavigationTypeKey.CompositionView
        };

        /// <summary>
        /// Keys whose screen the program does not have: a dashboard video, a portfolio gallery, a product version.
        /// </summary>
        private static readonly NavigationTypeKey[] ScreensTheProgramLacks =
        {
            NavigationTypeKey.VideoDetail, NavigationTypeKey.MediaGallery, NavigationTypeKey.ProductAndDetailMaster
        };

        private static IEnumerable<string> CompiledFiles(string project)
        {
            string dir = Path.GetDirectoryName(project);
            var removed = XDocument.Load(project).Descendants("Compile").Select(c => (string)c.Attribute("Remove"))
                .Where(r => r != null).SelectMany(r => r.Split(';'))
                .Select(glob => new Regex("^" + Regex.Escape(glob).Replace(@"\*\*/", "(.*/)?").Replace(@"\*\*", ".*").Replace(@"\*", "[^/]*") + "$"))
                .ToList();
            return Directory.EnumerateFiles(dir, "*.cs", SearchOption.AllDirectories)
                .Where(file => Path.GetRelativePath(dir, file).Replace('\\', '/') is string path
                               && !path.StartsWith("bin/") && !path.StartsWith("obj/") && !removed.Any(r => r.IsMatch(path)));
        }

        private static T Find<T>(Element element) where T : class =>
            element as T ?? ((IElementController)element).LogicalChildren.Select(Find<T>).FirstOrDefault(c => c != null);
    }
}
