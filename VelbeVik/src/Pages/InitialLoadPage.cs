/*
 * Hosts the first views in a relative layout that is both the interior's content and the page's
 * view container. Each change in the container's size re-lays the current view to fill it.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Pages.Base;
using Xamarin.Forms;

namespace VelbeVik.Pages
{
    public class InitialLoadPage : ModePage
    {
        private readonly InitialLoadPageInterior _interior;

        /// <summary>
        /// The interior is placed below the top padding plus the safe-area inset, and its height is
        /// reduced by both. For example, with a height of 800, an inset of 20 and a padding of 10,
        /// it starts at y 30 and is 770 tall. The base layout is not called.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            AppConstants.SetScreenSize(width, height);
            _interior.SafeArea = SafeArea;
            _interior.Layout(new Rectangle(0, AppConstants.MainWindowFrameTopPadding + SafeArea.Top, width, height - SafeArea.Top - AppConstants.MainWindowFrameTopPadding));
        }

        public InitialLoadPage()
        {
            BackgroundColor = Colors.Black;
            var relativeLayout = new RelativeLayout
            {
                BackgroundColor = Colors.BackgroundColor(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            _interior = new InitialLoadPageInterior(relativeLayout);
            Content = _interior;
            ContainerStack = relativeLayout;
            ContainerStack.SizeChanged += (sender, e) => CurrentView?.Layout(new Rectangle(0, 0, ContainerStack.Width, ContainerStack.Height));
        }
    }
}
