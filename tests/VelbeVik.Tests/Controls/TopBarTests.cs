using System;
using System.IO;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Stubs.AndroidHost;
using VelbeVik.Controls.TopBar;
using VelbeVik.VmServices.TopBar;
using Xunit;

namespace VelbeVik.Tests.Controls
{
    public class TopBarTests
    {
        /// <summary>
        /// After the start, each item that the style manager puts on the top bar gets its command; the home item
        /// is the one that leads back to the dashboard.
        /// </summary>
        [Fact]
        public void TopBarItemsLeadBackToTheDashboard()
        {
            string data = Path.Combine(Path.GetTempPath(), "velbevik-topbar-" + Guid.NewGuid().ToString("N"));
            using var host = new AndroidHost(data, _ => { });
            host.Start(AndroidHost.LaunchIntent());
            Assert.True(host.RunUntil(() => host.MainPage != null, TimeSpan.FromSeconds(60)), "no page was shown");

            var topBar = Resolver.Resolve<TopBarViewModel>();
            var items = Resolver.Resolve<ITopBarStyleManager>().GetItemTypes().ToList();

            Assert.Contains(TopBarItemType.Home, items);
            Assert.All(items, item => Assert.Same(topBar.GoToDashboardCommand, topBar.ResolveCommand(item)));
        }
    }
}
