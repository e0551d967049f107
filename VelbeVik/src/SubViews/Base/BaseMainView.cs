/*
 * Provides a base view that, on every platform except UWP, owns a black frame behind the status
 * bar and lays it across the top at the app's top padding height.
 */
using VelbeVik.Base;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Application;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Base
{
    public abstract class BaseMainView : EmptyTileButton
    {        
        private readonly NoRoundFrame _statusBarBackground;

        protected BaseMainView()
        {
            if (Device.RuntimePlatform != Device.UWP)
            {
                _statusBarBackground = new NoRoundFrame {BackgroundColor = Colors.Black};
                Children.Add(_statusBarBackground);
            }
        }

        /// <summary>
        /// Removing and re-adding the frame makes it the last child, so it is drawn above views
        /// added after it; on UWP nothing happens.
        /// </summary>
        public void MoveTopBarToTheFront()
        {
            if (_statusBarBackground != null)
            {
                if (Children.Contains(_statusBarBackground))
                {
                    Children.Remove(_statusBarBackground);
                }
                Children.Add(_statusBarBackground);
            }
        }

        /// <summary>
        /// The returned size is the frame's laid-out bounds, the full width by
        /// MainWindowFrameTopPadding, or zero when no frame exists.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (_statusBarBackground != null)
            {
                _statusBarBackground.Layout(new Rectangle(0, 0, width, AppConstants.MainWindowFrameTopPadding));
                return new Size(_statusBarBackground.Width, _statusBarBackground.Height);
            }
            return Size.Zero;
        }
    }
}
