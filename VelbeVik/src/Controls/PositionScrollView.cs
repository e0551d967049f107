/*
 * A ScrollView that keeps an integer scroll position and can step it automatically. Setting
 * ScrollPosition only stores the number and raises ScrollPositionChanged; moving the visible
 * content is left to subscribers of UpdateScrollPosition, which ForceUpdateScrollPosition raises.
 * StartAutoScroll runs a background loop that changes the position in fixed steps and posts
 * UpdateScrollPosition to the main thread after each step. The loop runs until StopAutoScroll
 * cancels the shared token source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    public class PositionScrollView : ScrollView
    {
        /// <summary>
        /// At 10 units every 50 ms, auto scroll moves at most about 200 units per second.
        /// </summary>
        private const int _scrollStep = 10;
        private const int _scrollStepDelay = 50;

        private CancellationTokenSource _cts;
        private bool _wasCompact;
        private double _previousHeight;
        private readonly object _sync = new object();
        private int _scrollPosition;

        public SafeArea SafeArea { get; set; } = SafeArea.Empty;

        public event EventHandler<int> ScrollPositionChanged;
        public event EventHandler UpdateScrollPosition;

        protected override void OnSizeAllocated(double width, double height)
        {
            var isCompact = AppConstants.IsCompact;

            // Runs only when AppConstants.IsCompact differs from its value at the previous
            // allocation and the height also changed. The content is laid out one unit narrower
            // and then at full width.
            if (isCompact != _wasCompact && _previousHeight != height)
            {
                // Move content a bit to fix android issue with blank view on mvc tab
                (base.Content as VisualElement)?.Layout(new Rectangle(0, 0, width - 1, height));
                (base.Content as VisualElement)?.Layout(new Rectangle(0, 0, width, height));
            }

            _wasCompact = isCompact;
            _previousHeight = height;

            base.OnSizeAllocated(width, height);
        }

        public static readonly BindableProperty HideScrollBarProperty = BindableProperty.Create(
            "HideScrollBar",                        // Property name
            typeof(bool),                           // Data Type
            typeof(PositionScrollView),             // Owning class
            false,                                  // Default value
            BindingMode.TwoWay);

        public static readonly BindableProperty ShowAllwaysScrollBarProperty = BindableProperty.Create(
            "ShowAlwaysScrollBar",                  // Property name
            typeof(bool),                           // Data Type
            typeof(PositionScrollView),             // Owning class
            false,                                  // Default value
            BindingMode.TwoWay);

        public int ScrollPosition
        {
            get { return _scrollPosition; }
            set
            {
                // Equal values raise nothing. The event fires before the field is stored, so a
                // handler that reads ScrollPosition still sees the old value and gets the new one
                // as the argument.
                if (_scrollPosition != value)
                {
                    ScrollPositionChanged?.Invoke(this, value);
                    _scrollPosition = value;
                }
            }
        }

        public void ForceUpdateScrollPosition()
        {
            UpdateScrollPosition?.Invoke(this, null);
        }

        public int ItemPosition { get; set; }

        public bool IsAutoScroll { get; private set; }

        public void StartAutoScroll(bool up)
        {
            // The lock makes the check and the set of IsAutoScroll one step, so two concurrent
            // calls start only one loop.
            lock (_sync)
            {
                if (IsAutoScroll) return;
                IsAutoScroll = true;
            }
            if (_cts == null)
            {
                _cts = new CancellationTokenSource();
            }
            Task.Run(async () =>
            {
                // ScrollPositionChanged fires on this pool thread, while UpdateScrollPosition is
                // posted to the main thread.
                while (_cts != null && !_cts.Token.IsCancellationRequested)
                {
                    if (up)
                    {
                        ScrollPosition -= _scrollStep;
                        // From 5, one step gives -5 and the task returns without posting an
                        // update; IsAutoScroll stays true until StopAutoScroll.
                        if (ScrollPosition < 0) return;
                    }
                    else
                    {
                        ScrollPosition += _scrollStep;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ForceUpdateScrollPosition();
                    });
                    await Task.Delay(_scrollStepDelay);
                }
            }, _cts.Token);
        }

        public void StopAutoScroll()
        {
            lock (_sync)
            {
                IsAutoScroll = false;
            }
            // Nulling the source lets the next StartAutoScroll create a fresh one.
            if (_cts != null)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
            }
        }

        public bool HideScrollBar
        {
            get { return (bool)GetValue(HideScrollBarProperty); }
            set { SetValue(HideScrollBarProperty, value); }
        }

        public bool ShowAlwaysScrollBar
        {
            get { return (bool)GetValue(ShowAllwaysScrollBarProperty); }
            set { SetValue(ShowAllwaysScrollBarProperty, value); }
        }
    }
}
