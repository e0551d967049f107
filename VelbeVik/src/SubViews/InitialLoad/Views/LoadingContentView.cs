/*
 * Shows a running activity indicator centred in a view on the app background colour.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.SubViews.InitialLoad.Views
{
    public class LoadingContentView : ContentView
    {
        public LoadingContentView()
        {
            BackgroundColor = Colors.BackgroundColor();
            Content = new LoadingContentLayout();
        }

        public class LoadingContentLayout : EmptyTileButton
        {
            private readonly ActivityIndicator _indicator;

            public LoadingContentLayout()
            {
                // The indicator is already running when it is created, so it spins as soon as it
                // is shown and needs no binding.
                _indicator = new ActivityIndicator
                {
                    IsEnabled = true,
                    IsRunning = true,
                    Color = Colors.ActivityIndicatorColor()
                };

                Children.Add(_indicator);
            }

            protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
                MeasureConstraint measureConstraint)
            {
                // The indicator is a square with a side of twice ButtonSize, offset by half the
                // spare space. For example, with width 400 and ButtonSize 44 the side is 88 and
                // xStart is 156.
                var xStart = (width - 2 * AppConstants.ButtonSize) / 2;
                var yStart = (height - 2 * AppConstants.ButtonSize) / 2;
                _indicator.Layout(new Rectangle(xStart, yStart, 2 * AppConstants.ButtonSize, 2 * AppConstants.ButtonSize));

                // Asks for the whole available size, so the centring is measured against the full
                // area.
                return new Size(width, height);
            }
        }
    }
}
