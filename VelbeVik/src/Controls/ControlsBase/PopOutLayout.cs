/*
 * A tile that stacks a content view and an optional pop-out view at the full given size, keeping
 * the pop-out above the content. Each view is swapped in through SetChild, and setting or
 * inflating the pop-out marks the tile dirty so the next layout pass reruns OnGoodLayout.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base;
using VelbeVik.Controls.PopOutMenu.Views;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit;
using Xamarin.Forms;

namespace VelbeVik.Controls.ControlsBase
{
    public class PopOutLayout : EmptyTileButton
    {
        private View _content;
        private PopOutView _popOutView;

        public PopOutView PopOutView
        {
            get
            {
                return _popOutView;
            }

            set
            {
                SetChild(ref _popOutView, value);            
                MakeDirty();
            }
        }

        public async Task InflatePopup(Rectangle viewBounds, Point hintPoint)
        {
            MakeDirty();
            await _popOutView.InflatePopOut(viewBounds, hintPoint);
        }

        public View Content
        {
            get => _content;
            set => SetChild(ref _content, value);
        }

        /// <summary>
        /// Removes the old view, adds the new one if present, then raises the pop-out each time so
        /// content set later still sits beneath it.
        /// </summary>
        private void SetChild<T>(ref T currentView, T newView) where T : View
        {
            if (currentView != null)
            {
                Children.Remove(currentView);
            }

            currentView = newView;
            if (currentView != null)
                Children.Add(currentView);
            if (_popOutView != null)
                RaiseChild(_popOutView);
        }

        /// <summary>
        /// Both views fill the whole area, and the reported size is exactly the size given.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            _popOutView?.Layout(new Rectangle(0,0,width,height));
            _content?.Layout(new Rectangle(0,0,width,height));
            return new Size(width, height);
        }

        /// <summary>
        /// Removes the pop-out without marking the tile dirty.
        /// </summary>
        public void DismissPopOut()
        {
             if(_popOutView == null)
                return;

            Children.Remove(_popOutView);
            _popOutView = null;

        }
    }
}
