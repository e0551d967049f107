/*
 * Renders PositionScrollView and keeps its ScrollPosition in sync with the native scroll offset in
 * both directions. OnScrollChanged records the raw pixel offset. A background loop copies it,
 * converted to Forms units, into ScrollPosition on the main thread every UpdateDelaySeconds. When
 * the control raises UpdateScrollPosition, the native view scrolls to the requested ScrollPosition
 * unless it is already within one unit of it. Dispose cancels the loop and detaches the handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using VelbeVik.Controls;

[assembly: Xamarin.Forms.ExportRenderer(typeof(VelbeVik.Controls.PositionScrollView), typeof(VelbeVik.Android.Renderers.PositionScrollViewRenderer))]
namespace VelbeVik.Android.Renderers
{
    public class PositionScrollViewRenderer : ScrollViewRenderer
    {
        private PositionScrollView _scrollView;

        private float _density;
        private int _scrollPosition;

        private const int UpdateDelaySeconds = 2; // update no more then every N seconds
        private CancellationTokenSource _cts;

        public PositionScrollViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            _scrollView = Element as PositionScrollView;

            // Setup runs only on the first attach, when there is no old element. A replaced
            // element is assigned to _scrollView but not subscribed.
            if (_scrollView == null || e.OldElement != null)
            {
                return;
            }

            _cts = new CancellationTokenSource();

            _density = Resources.DisplayMetrics.Density;

            _scrollView.UpdateScrollPosition += UpdateScrollPositionHandler;

            if (_scrollView.HideScrollBar)
            {
                HorizontalScrollBarEnabled = false;
                VerticalScrollBarEnabled = false;
            }

            // Turns off the overscroll glow and bounce.
            OverScrollMode = OverScrollMode.Never;

            // Runs on a pool thread; the ScrollPosition property is set on the UI thread.
            Task.Run(async () => {
                try
                {
                    await ScrollUpdateLoop(_cts.Token);
                }
                catch (TaskCanceledException)
                {
                }
            });
        }

        private async Task ScrollUpdateLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(UpdateDelaySeconds), token);
                // Converts pixels to Forms units. For example, 900 px at density 3 becomes 300.
                var position = (int)(_scrollPosition / _density);
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => _scrollView.ScrollPosition = position);
            }
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            // Only records the offset. The Forms property changes on the next loop tick, so it can
            // lag by up to UpdateDelaySeconds.
            _scrollPosition = t;
        }

        private void UpdateScrollPositionHandler(object sender, EventArgs e)
        {
            // When the content is shorter than the viewport, nothing can scroll, so requests are
            // ignored.
            if (_scrollView.Content.Height < _scrollView.Height)
            {
                return;
            }

            var scrollPosition = _scrollView.ScrollPosition * _density;

            // Allows one unit of slack, ±density pixels. For example, ScrollPosition 300 at
            // density 3 targets 900, and any ScrollY from 897 to 903 counts as already there.
            if (ScrollY >= scrollPosition - _density && ScrollY <= scrollPosition + _density)
            {
                return;
            }

            ScrollTo(ScrollX, (int)scrollPosition);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _scrollView != null)
            {
                if (_cts != null)
                {
                    // Cancelling ends Task.Delay with a TaskCanceledException, which the Task.Run
                    // wrapper catches.
                    _cts.Cancel();
                    _cts.Dispose();
                }
                
                _scrollView.UpdateScrollPosition -= UpdateScrollPositionHandler;
            }

            base.Dispose(disposing);
        }
    }
}
