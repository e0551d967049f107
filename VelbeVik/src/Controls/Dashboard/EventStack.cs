/*
 * Event list tile whose show-more button and title both open the events view through the resolved
 * INavigator.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities.Image;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class EventStack : GenericEventStack
    {
        public EventStack(string title) : base(title)
        {
            // One command serves both the button and the title tap.
            var showMoreCommand = new DelegateCommand(ShowMoreEvents);

            MoreElements = new GoToButton
            {
                AutomationId = "EventsShowMoreBtn",
                TextColor = Colors.GrayTextColor(),
                Command = showMoreCommand,
                Icon = SvgImageProvider.ShowMoreIconSource
            };

            TitleLabel.GestureRecognizers.Add(
                new TapGestureRecognizer { Command = showMoreCommand });

            // MoreElements is assigned here because the base class writes its text when items are
            // bound and lays it out.
            Children.Add(MoreElements);
        }

        private static void ShowMoreEvents()
        {
            var navigator = Resolver.Resolve<INavigator>();
            // Navigation is skipped if no INavigator resolves.
            navigator?.ShowView(NavigationTypeKey.Events, null, true, true, false, false);
        }
    }
}
