/*
 * Dims the whole area with half-transparent black and centres a single content control at its
 * measured size. The content is created by WithContent, which must run before layout because
 * OnGoodLayout and GetControlPositions use it directly. A tap on the dimmed backdrop runs the
 * CloseCommand of an IPopoutContext binding context.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using NGraphics;
using NGraphics.Interfaces;
using Xamarin.Forms;
using Color = NGraphics.Color;
using Point = Xamarin.Forms.Point;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    public class OverlayPopoutHost : PopoutMenuBase, IKeyboardAware
    {
        private readonly Color _backgroundColor;
        private readonly TapGestureRecognizer _tapRecognizer;
        private readonly TapGestureRecognizer _childTapRecognizer;

        private TileButtonBase2 _content;

        public OverlayPopoutHost()
        {
            BackgroundColor = Xamarin.Forms.Color.Transparent;
            // Black at 0.5 alpha, filled over the whole rect in Draw after the base drawing. The
            // Xamarin background stays transparent, so this fill is what does the dimming.
            _backgroundColor = new Color(0, 0, 0, 0.5);
            _tapRecognizer = new TapGestureRecognizer();
            _childTapRecognizer = new TapGestureRecognizer();

            GestureRecognizers.Add(_tapRecognizer);
        }

        /// <summary>
        /// Replacing the content moves the child tap recognizer from the old control to the new
        /// one, and returns this for chaining.
        /// </summary>
        public OverlayPopoutHost WithContent<TPopoutContent>() where TPopoutContent : TileButtonBase2, new()
        {
            if (_content != null)
            {
                _content.GestureRecognizers.Remove(_childTapRecognizer);
                Children.Remove(_content);
            }

            _content = new TPopoutContent();
            _content.GestureRecognizers.Add(_childTapRecognizer);
            Children.Add(_content);

            return this;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is IPopoutContext popoutContext)
            {
                _tapRecognizer.Command = popoutContext.CloseCommand;
            }
        }

        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);
            canvas.FillRectangle(rect, _backgroundColor);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Centring example: a 400x800 area with a 360x720 request places the content at (20,
            // 40).
            var request = _content.Measure(width, height).Request;
            _content.Layout(new Rectangle(
                new Point((width - request.Width) / 2, (height - request.Height) / 2),
                request));

            return new Size(width, height);
        }

        public IEnumerable<double> GetControlPositions()
        {
            // Returns the bottom edge, in host coordinates, of each enabled Entry that is a direct
            // child of the content. For example, content at Y 100 with an entry at Y 50 and height
            // 40 gives 190. Editors and nested entries are not included.
            return _content.Children
                .OfType<Entry>()
                .Where(entry => entry.IsEnabled)
                .Select(entry => _content.Y + entry.Y + entry.Height)
                .ToList();
        }
    }
}
