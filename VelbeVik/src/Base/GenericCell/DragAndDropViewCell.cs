/*
 * Cell base whose Highlight tints viewButton with HighlightColor and whose Drop restores the
 * colour saved at highlight time.
 */
namespace VelbeVik.Base.GenericCell
{
    public abstract class DragAndDropViewCell
        : ViewCellBase
    {
        private bool _highlighted;
        private Xamarin.Forms.Color _defaultColor;

        protected DragAndDropViewCell()
        {
            HighlightColor = Colors.GrayLight;
            CanDrag = true;
        }

        public bool CanDrag { get; set; }

        public Xamarin.Forms.Color HighlightColor { get; set; }

        public void Highlight()
        {
            // The flag pairs the two calls: a repeated Highlight keeps the first saved colour, and
            // Drop without a prior Highlight does nothing.
            if (_highlighted)
            {
                return;
            }

            _highlighted = true;
            _defaultColor = viewButton.BackgroundColor;

            viewButton.BackgroundColor = HighlightColor;
            viewButton.Invalidate();
        }

        public void Drop()
        {
            if (!_highlighted)
            {
                return;
            }

            _highlighted = false;
            viewButton.BackgroundColor = _defaultColor;
            viewButton.Invalidate();
        }
    }
}
