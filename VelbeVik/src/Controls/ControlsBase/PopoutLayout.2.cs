/*
 * Hosts one content view and an optional popout view, both laid out over the full area, with the
 * popout kept above the content in the child order. Both properties go through SetChild, which
 * swaps the old view out of Children and raises the popout again after every change. InflatePopup
 * needs PopoutView to be set first, because it calls into it directly.
 */
using System.Threading.Tasks;
using VelbeVik.Controls.PopoutMenu.Views;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace VelbeVik.Controls.ControlsBase
{
    public class PopoutLayout : TileButtonBase2
    {
        private PopoutView _popoutView;
        private View _content;

        public PopoutLayout()
        {
            Children.Clear();
        }

        public PopoutView PopoutView
        {
            get => _popoutView;
            set
            {
                MakeDirty();
                // Replaces the old child. A null value only removes the old child.
                SetChild(ref _popoutView, value);
            }
        }

        /// <summary>
        /// Marks the layout dirty before the animation so the popout gets bounds on the next pass.
        /// PopoutView must not be null here.
        /// </summary>
        public async Task InflatePopup(Rectangle viewBounds, Point hintPoint)
        {
            MakeDirty();
            await PopoutView.InflatePopout(viewBounds, hintPoint);
        }

        public View Content
        {
            get => _content;
            set => SetChild(ref _content, value);
        }

        /// <summary>
        /// The old view leaves Children before the field changes, so setting the same view again
        /// removes it and adds it back.
        /// </summary>
        private void SetChild<T>(ref T currentView, T newView)
            where T : View
        {
            if (currentView != null)
            {
                Children.Remove(currentView);
            }

            currentView = newView;
            if (currentView != null)
            {
                Children.Add(currentView);
            }

            if (_popoutView != null)
            {
                // Make sure that popout stays on top
                RaiseChild(_popoutView);
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            _popoutView?.Layout(new Rectangle(0, 0, width, height));
            _content?.Layout(new Rectangle(0, 0, width, height));

            return new Size(width, height);
        }

        /// <summary>
        /// Removes the popout directly rather than through the PopoutView setter, so no dirty mark
        /// is made. With no popout it does nothing.
        /// </summary>
        public void DismissPopout()
        {
            if (_popoutView == null)
            {
                return;
            }

            Children.Remove(_popoutView);
            _popoutView = null;
        }
    }

}
