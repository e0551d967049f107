/*
 * Turns Android scroll gestures into ScrolledEventArgs events, one event for horizontal and one
 * for vertical movement, each carrying the negated per-step distance. Each axis keeps the last
 * emitted distance and a direction-change flag, so steps of 1 or less are ignored, vertical steps
 * of 45 or more are dropped, and a reversal of direction gets through only after two opposite
 * steps have been swallowed.
 */
using System;
using Android.Views;
using Math = System.Math;

namespace App1.Renderers.StickyHeader
{
    public class DroidGestureListener : GestureDetector.SimpleOnGestureListener
    {
        private const double ScrollMinimumThreshold = 1;
        private const double ScrollMaximumThreshold = 45;
        /// <summary>
        /// Last distance actually emitted per axis; zero until the first emit, which lets the first
        /// step through whatever its sign.
        /// </summary>
        private float _lastVerticalDistance;
        private float _lastHorizontalDistance;
        private bool _verticalDirectionChange;
        private bool _horizontalDirectionChange;
        public event EventHandler VerticalScrollEvent;
        public event EventHandler HorziontalScrollEvent;

        public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            if (Math.Abs(distanceX) > ScrollMinimumThreshold)
            {
                // Example: last 5, then -3 (flag set, nothing sent), -4 (last becomes -4, nothing
                // sent), -2 (same sign as -4, so sent and the flag cleared).
                if (IsSameSign((int)_lastHorizontalDistance, (int)distanceX)
                    || _lastHorizontalDistance == 0)
                {
                    // Android reports distance as previous position minus current, so it is
                    // negated here to give movement in the finger's direction.
                    HorziontalScrollEvent?.Invoke(this, new Xamarin.Forms.ScrolledEventArgs(-distanceX, 0));
                    _lastHorizontalDistance = distanceX;
                    _horizontalDirectionChange = false;
                }
                else
                {
                    if (_horizontalDirectionChange)
                    {
                        _lastHorizontalDistance = distanceX;
                    }
                    else
                    {
                        _horizontalDirectionChange = true;
                    }
                }
            }

            if ((Math.Abs(distanceY) > ScrollMinimumThreshold)
                && (Math.Abs(distanceY) < ScrollMaximumThreshold))
            {
                if (IsSameSign((int)_lastVerticalDistance, (int)distanceY)
                    || _lastVerticalDistance == 0)
                {
                    VerticalScrollEvent?.Invoke(this, new Xamarin.Forms.ScrolledEventArgs(0, -distanceY));
                    _lastVerticalDistance = distanceY;
                    _verticalDirectionChange = false;
                }
                else
                {
                    if (_verticalDirectionChange)
                    {
                        _lastVerticalDistance = distanceY;
                    }
                    else
                    {
                        _verticalDirectionChange = true;
                    }
                }
            }

            // Returning true marks every scroll step as consumed, whether or not an event was
            // raised.
            return true;
        }

        private static bool IsSameSign(int value1, int value2)
        {
            // XOR of two ints is non-negative only when their sign bits match, e.g. 5 ^ -3 is
            // negative; zero counts as positive.
            return (value1 ^ value2) >= 0;
        }
    }
}
