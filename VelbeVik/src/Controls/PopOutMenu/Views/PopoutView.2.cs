/*
 * Full-area popout container: a transparent background button that closes the popout when tapped,
 * plus one menu placed by an injected inflation strategy. Setting PopoutMenu hides the new menu
 * and lets the strategy prepare it. InflatePopout then stores the hint, shows the menu and runs
 * the strategy's animation. Each layout pass asks the strategy for the menu bounds from the
 * current hint, and size changes rescale that hint so the menu keeps its relative position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.PopoutMenu.InflationStrategies;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    public class PopoutView : TileButtonBase2, IKeyboardAware
    {
        private readonly IPopoutInflationStrategy _inflationStrategy;
        private readonly TileButton2 _background;

        private PopoutMenuBase _popoutMenu;
        /// <summary>
        /// Hint point in this view's coordinates. The default (0, 0) also means no hint has been
        /// given yet, so it is never rescaled.
        /// </summary>
        private Point _hint;
        private Size _prevSize;

        public PopoutView(IPopoutInflationStrategy inflationStrategy)
        {
            _inflationStrategy = inflationStrategy;
            Children.Clear();

            _background = new TileButton2 { BackgroundColor = Color.Transparent };
            Children.Add(_background);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is IPopoutContext popoutContext)
            {
                _background.Command = popoutContext.CloseCommand;
            }
        }

        public PopoutMenuBase PopoutMenu
        {
            get => _popoutMenu;
            // The old menu is removed first, and the new one stays hidden until InflatePopout. The
            // value must not be null.
            set
            {
                if (_popoutMenu != null)
                {
                    Children.Remove(_popoutMenu);
                }

                _popoutMenu = value;
                _popoutMenu.IsVisible = false;
                _inflationStrategy.Prepare(PopoutMenu);
                Children.Add(_popoutMenu);
            }
        }

        public async Task InflatePopout(Rectangle viewBounds, Point hintPoint)
        {
            _hint = hintPoint;
            // MakeDirty makes the next layout ask the strategy for bounds using the new hint.
            MakeDirty();

            _popoutMenu.IsVisible = true;
            await _inflationStrategy.Execute(_popoutMenu, viewBounds, hintPoint);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            var currentSize = new Size(width, height);
            // Rescales the hint in proportion to the size change: 400x800 becoming 800x400 moves
            // hint (100, 200) to (200, 100). This is skipped on the first allocation, while
            // _prevSize is still zero.
            if (_prevSize.Width > 0 && _prevSize.Height > 0 && _prevSize != currentSize)
            {
                if (_hint != default(Point))
                {
                    var xFactor = _hint.X / _prevSize.Width;
                    var yFactor = _hint.Y / _prevSize.Height;
                    _hint = new Point(currentSize.Width * xFactor, currentSize.Height * yFactor);
                }
            }

            _prevSize = currentSize;
            base.OnSizeAllocated(width, height);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Only the layout pass places children, and a measure pass just reports the offered
            // size. The background covers everything under the menu, which was added later and so
            // sits above it.
            if (shouldLayout)
            {
                _background.Layout(new Rectangle(0, 0, width, height));

                if (_popoutMenu != null)
                {
                    var bounds = _inflationStrategy.GetPopoutBounds(_popoutMenu, new Rectangle(0, 0, width, height), _hint);

                    _popoutMenu.Layout(bounds);
                }
            }

            return new Size(width, height);
        }

        public IEnumerable<double> GetControlPositions()
        {
            if (_popoutMenu is IKeyboardAware keyboardAware)
            {
                return keyboardAware.GetControlPositions();
            }

            return Enumerable.Empty<double>();
        }
    }
}
