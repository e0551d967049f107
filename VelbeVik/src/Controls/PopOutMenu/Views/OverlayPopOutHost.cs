/*
 * Centers one replaceable content view inside a full-size host and closes through the bound
 * context's CloseCommand when the host is tapped. WithContent must run before layout, because the
 * layout pass measures _content without a null check.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu.Views
{
    public class OverlayPopOutHost : PopOutMenuBase, IKeyboardAware
    {
        private readonly TapGestureRecognizer _tapRecognizer;
        private readonly TapGestureRecognizer _childTapRecognizer;

        private EmptyTileButton _content;

        public OverlayPopOutHost()
        {
            _tapRecognizer = new TapGestureRecognizer();
            _childTapRecognizer = new TapGestureRecognizer();
            GestureRecognizers.Add(_tapRecognizer);
        }

        /// <summary>
        /// Replaces any earlier content, moves the child recognizer onto the new instance, and
        /// returns the host so calls can be chained.
        /// </summary>
        public OverlayPopOutHost WithContent<TPopUpContent>() where TPopUpContent : EmptyTileButton, new()
        {
            if (_content != null)
            {
                _content.GestureRecognizers.Remove(_childTapRecognizer);
                Children.Remove(_content);
            }

            _content = new TPopUpContent();
            _content.GestureRecognizers.Add(_childTapRecognizer);
            Children.Add(_content);
            return this;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is IPopOutContext context))
            {
                return;
            }
            // Without an IPopOutContext, the host tap keeps whatever command it had before.
            _tapRecognizer.Command = context.CloseCommand;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var size = _content.Measure(width, height).Request;

            // The content keeps its requested size and is centered both ways, while the host
            // reports the full size it was given.
            _content.Layout(new Rectangle(new Point((width - size.Width) /2, (height - size.Height)/2), size));

            return new Size(width, height);
        }

        public IEnumerable<double> GetControlPositions()
        {
            // Adding the content's Y converts each enabled Entry's bottom edge into host
            // coordinates.
            return _content.Children.OfType<Entry>().Where(entry => entry.IsEnabled).Select(entry => _content.Y+entry.Y + entry.Height).ToList();
        }
    }
}
