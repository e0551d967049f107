/*
 * Hosts one pop-out menu above a full-size background button whose tap runs the context's
 * CloseCommand. Setting PopOutMenu swaps the menu in hidden and lets the inflation strategy
 * prepare it. InflatePopOut then records the hint point, shows the menu and awaits the strategy's
 * Execute. Each layout pass asks the strategy for the menu bounds within the full area around the
 * hint. Size changes rescale the hint so it keeps its relative position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.PopoutMenu.InflationStrategies;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu.Views
{
    public class PopOutView : EmptyTileButton, IKeyboardAware
    {
        private readonly IPopOutInflationStrategy _inflationStrategy;
        private readonly TileButton2 _background;
        private PopOutMenuBase _popOutMenu;
        private Point _hint;
        private Size _prevSize;
        
        public PopOutView(IPopOutInflationStrategy inflationStrategy)
        {
            _inflationStrategy = inflationStrategy;

            // The right-top-point strategy gets a transparent background; every other strategy
            // dims the screen with half-opaque black.
            if (inflationStrategy.GetType() == typeof(ExpandAtRightTopPointInflationStrategy))
            {
                _background = new TileButton2 {BackgroundColor = Color.Transparent};
            } else
            {
                _background = new TileButton2 {BackgroundColor = new Color(0,0,0,0.5)};
            }

            Children.Add(_background);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is IPopOutContext context == false)
            {
                return;
            }

            _background.Command = context.CloseCommand;
        }

        public PopOutMenuBase PopOutMenu
        {
            get { return _popOutMenu; }
            // Any earlier menu is removed. The new one is hidden and prepared before it is added,
            // so it stays invisible until InflatePopOut runs.
            set
            {
                if (_popOutMenu != null)
                {
                    Children.Remove(_popOutMenu);
                }
                _popOutMenu = value;
                _popOutMenu.IsVisible = false;
                _inflationStrategy.Prepare(this.PopOutMenu);
                Children.Add(_popOutMenu);
            }
        }
        
        public async Task InflatePopOut(Rectangle viewBounds, Point hintPoint)
        {
            _hint = hintPoint;
            // Marks the layout dirty so the next pass places the menu using the new hint.
            MakeDirty();
            _popOutMenu.IsVisible = true;
            
            await _inflationStrategy.Execute(_popOutMenu, viewBounds, hintPoint);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            var newSize = new Size(width, height);

            // The hint is rescaled only when a previous size with positive width and height exists
            // and the size changed; a default (0,0) hint is left as is. For example, hint
            // (100,200) at 400×800 becomes (150,300) at 600×1200.
            if (_prevSize.Width > 0 && _prevSize.Height > 0 && _prevSize != newSize)
            {
                if (_hint != default(Point))
                {
                    var newXRatio = _hint.X / _prevSize.Width;
                    var newYRatio = _hint.Y / _prevSize.Height;

                    _hint = new Point(newSize.Width * newXRatio, newSize.Height * newYRatio);
                }
            }

            _prevSize = newSize;
            base.OnSizeAllocated(width, height);
        }
        
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (shouldLayout)
            {
                _background.Layout(new Rectangle(0,0,width, height));
                if (_popOutMenu != null)
                {
                    var bounds =
                        _inflationStrategy.GetPopOutBounds(_popOutMenu, new Rectangle(0, 0, width, height), _hint);
                    // A hidden menu is laid out in an empty rectangle at (-1,-1) instead of at the
                    // strategy's bounds.
                    _popOutMenu.Layout(_popOutMenu.IsVisible ? bounds : new Rectangle(-1,-1,0,0));
                }
            }
            return new Size(width, height);
        }

        public IEnumerable<double> GetControlPositions()
        {
            // A menu that is not IKeyboardAware reports no positions.
            if (_popOutMenu is IKeyboardAware element == false)
            {
                return Enumerable.Empty<double>();
            }

            return element.GetControlPositions();
        }
    }
}
