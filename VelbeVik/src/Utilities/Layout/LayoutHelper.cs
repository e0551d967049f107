using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.Utilities.Layout
{
    public static class LayoutHelper
    {
        /// <summary>
        /// Task based animation method based on Xamarin.Forms.dll animation functions.
        /// </summary>
        /// <param name="view">Visual element to animate</param>
        /// <param name="bounds">Target bound</param>
        /// <param name="length">Animation time</param>
        /// <param name="easing">Easing function</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>True, if the animation finished successfully, false if it was canceled.</returns>
        /// <exception cref="ArgumentNullException">Thrown when view is null.</exception>
        public static Task<bool> LayoutTo (this VisualElement view, Rectangle bounds, uint length = 250u, Easing easing = null, CancellationToken token = default)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            // Start bounds are captured once, so each frame interpolates from where the view was
            // at call time.
            Rectangle start = view.Bounds;

            if (null == easing)
            {
                easing = Easing.Linear;
            }

            // The token is only attached to the task; cancelling it does not stop the running
            // animation.
            var tcs = new TaskCompletionSource<bool>(token);

            // A weak reference lets the view be collected during the animation; frames for a
            // collected view are skipped.
            WeakReference<VisualElement> weakView = new WeakReference<VisualElement>(view);

            try
            {
                new Animation(f =>
                {
                    if (weakView.TryGetTarget(out VisualElement visualElement))
                    {
                        visualElement.Layout(LayoutFunc(f));
                    }
                }, 0, 1, easing).Commit(view, "LayoutTo", 16, length, null, (f, a) => tcs.SetResult(a));
            }
            catch (InvalidOperationException)
            {
                // NOTE: In some cases the animation with the same name causes
                // an Exception on iOS, which is swallowed here.
                tcs.TrySetResult(false);
            }

            // If Commit throws and is swallowed, this task completes with false.
            return tcs.Task;

            Rectangle LayoutFunc(double progress)
            {
                // Linear blend per component, e.g. X from 0 to 100 at progress 0.25 gives 25;
                // easing is already applied to progress.
                double x = start.X + ( bounds.X - start.X ) * progress;
                double y = start.Y + ( bounds.Y - start.Y ) * progress;
                double width = start.Width + ( bounds.Width - start.Width ) * progress;
                double height = start.Height + ( bounds.Height - start.Height ) * progress;

                return new Rectangle (x, y, width, height);
            }
        }

        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250u, Easing easing = null, CancellationToken token = default)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            easing = easing ?? Easing.Linear;

            var tcs = new TaskCompletionSource<bool>(token);

            WeakReference<VisualElement> weakView = new WeakReference<VisualElement>(view);

            try
            {
                var layout = new Animation();
                // Both sub-animations span the full 0 to 1 range, so X and Y move together and
                // finish at the same time.
                layout.Add(0, 1, new Animation(f =>
                {
                    if (weakView.TryGetTarget(out VisualElement visualElement))
                    {
                        visualElement.TranslationX = f;
                    }
                }, view.TranslationX, x, easing));
                layout.Add(0, 1, new Animation(f =>
                {
                    if (weakView.TryGetTarget(out VisualElement visualElement))
                    {
                        visualElement.TranslationY = f;
                    }
                }, view.TranslationY, y, easing));
                // Same animation name on the view replaces a running TranslateTo rather than
                // stacking a second one.
                layout.Commit(view, "TranslateTo", 16, length, null, (f, a) => tcs.SetResult(a));
            }
            catch (InvalidOperationException)
            {
                // NOTE: In some cases the animation with the same name causes
                // an Exception on iOS, which is swallowed here.
                tcs.TrySetResult(false);
            }

            return tcs.Task;
        }
    }
}
