/*
 * Decides which items the top bar shows for the navigator's current view and how each one is
 * styled. GetItemTypes returns nothing for the basket, modal web and 3D web views and only Home
 * elsewhere; GetStyleForItem gives every item transparent backgrounds and assigns the dashboard
 * icon to Home.
 */
using System.Collections.Generic;
using VelbeVik.Controls;
using VelbeVik.Controls.TopBar;
using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using VelbeVik.Utilities.Image;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;

namespace VelbeVik.VmServices.TopBar
{
    public class TopBarStyleManager : ITopBarStyleManager
    {
        private readonly INavigator _navigator;

        public TopBarStyleManager()
        {
            _navigator = Resolver.Resolve<INavigator>();
        }

        public IEnumerable<TopBarItemType> GetItemTypes()
        {
            var itemTypes = new List<TopBarItemType>();
            switch (_navigator.CurrentView)
            {
                case NavigationTypeKey.Basket:
                case NavigationTypeKey.ModalWeb:
                case NavigationTypeKey.Connect3DWeb:
                    return itemTypes;
                default:
                    break;
            }

            itemTypes.Add(TopBarItemType.Home);

            return itemTypes;
        }

        /// <summary>
        /// Read on each access, so it follows the current theme from Colors.
        /// </summary>
        public Color BarColor => Colors.TopBarsBackgroundColor();

        public IconStyle GetStyleForItem(TopBarItemType type)
        {
            var result = new IconStyle
            {
                BackgroundColor = Color.Transparent,
                BackgroundDisabledColor = Color.Transparent
            };

            // Types other than Home keep an unset Icon.
            switch (type)
            {
                case TopBarItemType.Home:
                    result.Icon = SvgImageProvider.DashboardIconSource;
                    break;
            }

            return result;
        }
    }
}
