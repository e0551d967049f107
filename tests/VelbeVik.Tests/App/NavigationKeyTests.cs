using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using Xunit;

namespace VelbeVik.Tests.App
{
    public class NavigationKeyTests
    {
        /// <summary>
        /// The hamburger menu, the dashboard tiles and the catalogue roots name views by keys of their own;
        /// each reaches the view that the factory creates, while the factory's own keys stay as they are.
        /// </summary>
        [Theory]
        [InlineData(NavigationTypeKey.GoToSettings, NavigationTypeKey.Settings)]
        [InlineData(NavigationTypeKey.ToolsPage, NavigationTypeKey.MyTools)]
        [InlineData(NavigationTypeKey.MyIndustry, NavigationTypeKey.MyIndustryStickyHeaderView)]
        [InlineData(NavigationTypeKey.Settings, NavigationTypeKey.Settings)]
        public void MenuTileAndRootKeysReachTheFactoryViews(NavigationTypeKey key, NavigationTypeKey factoryKey)
        {
            Assert.Equal(factoryKey, NavigationViewFactory.ToFactoryKey(key));
        }
    }
}
