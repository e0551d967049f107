/*
 * Hosts one visible content view at a time inside a RelativeLayout and slides between views with a
 * 250 ms horizontal animation. SetStartView places the first view directly, and SwitchView falls
 * back to it while no view is current; otherwise it lays the incoming view off one edge, animates
 * both views, runs an optional callback alongside, then prunes the container. Views that preserve
 * state are reused by their navigation key instead of being added again, and RemoveUnusedViews
 * keeps them hidden while the navigator still knows that key. ContainerStack must be set by a
 * subclass before any view is shown, and CurrentView tracks the view placed last.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.Pages.Base
{
    public abstract class ModePage : NavigablePage
    {
        /// <summary>
        /// Resolved once at construction; RemoveUnusedViews asks it whether a preserved view's key
        /// is still current or in history.
        /// </summary>
        private readonly INavigator _navigator;

        protected ModePage()
        {
            _navigator = Resolver.Resolve<INavigator>();
        }

        /// <summary>
        /// Assigned by subclasses; every method here reads its Width, Height or Children, so it
        /// must be set before any view is placed.
        /// </summary>
        public RelativeLayout ContainerStack { get; protected set; }

        public ContentView CurrentView { get; protected set; }

        public override void SetStartView(ContentView newView)
        {
            // The size requests and the immediate Layout call give the view its full bounds at
            // once, while the constraints keep it filling the parent on later layout passes.
            newView.WidthRequest = ContainerStack.Width;
            newView.HeightRequest = ContainerStack.Height;

            ContainerStack.Children.Add(newView,
                xConstraint: Constraint.Constant(0.0),
                yConstraint: Constraint.Constant(0.0),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            newView.Layout(new Rectangle(0.0, 0.0, ContainerStack.Width, ContainerStack.Height));

            CurrentView = newView;
        }

        public override async Task SwitchView(ContentView newView, bool forward, Func<Task> beforeViewAction = null)
        {
            // With nothing to animate from, the first view is placed without a transition; the
            // callback still runs on the main thread and is awaited, so the caller sees its
            // completion or exception.
            if (CurrentView == null)
            {
                SetStartView(newView);
                if (beforeViewAction != null)
                {
                    var tcs = new TaskCompletionSource<bool>();
                    async void UiAction()
                    {
                        try
                        {
                            await beforeViewAction.Invoke();
                            tcs.SetResult(true);
                        }
                        catch (Exception e)
                        {
                            tcs.SetException(e);
                        }
                    }

                    Device.BeginInvokeOnMainThread(UiAction);
                    await tcs.Task;
                }

                return;
            }

            // Set when an existing preserved child is reused, which skips adding the view to the
            // container a second time.
            var appropriatePreventedDisposeOfChildView = false;

            // Captured by the x constraint below: while false, a layout pass positions the new
            // view one width off-screen, and once set, later passes place it at x 0.
            bool animationsFinished = false;
            
            //we are only switching to a different type of view - statemanaging
            var newPreserveStateView = newView as IPreserveStateOfView;
            // A value of 1 puts the off-screen start to the right; -1 puts it to the left in
            // right-to-left mode.
            int startXModifier = AppConstants.IsRightToLeft ? -1 : 1;
            
            if (newPreserveStateView != null)
            {
                //don't actually switch, but keep ther old one -- preserves state
                //  if it's already part of the child it could be updated
                if (ContainerStack.Children.FirstOrDefault(child =>
                        child is IPreserveStateOfView peekForProvidingLife &&
                        peekForProvidingLife.ViewNavigationTypeKey == newPreserveStateView.ViewNavigationTypeKey) is
                    ContentView oldCopy)
                {
                    newView = oldCopy;
                    oldCopy.IsVisible = true;
                    appropriatePreventedDisposeOfChildView = true;
                }
            }

            var oldOuterView = CurrentView;
            newView.WidthRequest = ContainerStack.Width;
            newView.HeightRequest = ContainerStack.Height;

            // For example, with a width of 400 moving forward left-to-right, the old view slides
            // from x 0 to -400 while the new one comes in from 400 to 0; moving backward mirrors
            // the signs.
            var centerRect = new Rectangle(0, 0, ContainerStack.Width, ContainerStack.Height);
            Rectangle outRect;
            Rectangle inRect;
            if (AppConstants.IsRightToLeft)
            {
                //Xamarin workaround for translations in right to left mode - it always uses positive numbers
                forward = !forward;
            }
            if (forward)
            {
                outRect = new Rectangle(-ContainerStack.Width, 0, ContainerStack.Width, ContainerStack.Height);
                inRect = new Rectangle(ContainerStack.Width, 0, ContainerStack.Width, ContainerStack.Height);
            }
            else
            {
                outRect = new Rectangle(ContainerStack.Width, 0, ContainerStack.Width, ContainerStack.Height);
                inRect = new Rectangle(-ContainerStack.Width, 0, ContainerStack.Width, ContainerStack.Height);
            }

            if (!appropriatePreventedDisposeOfChildView)
            {
                //add to stack
                ContainerStack.Children.Add(newView,
                    xConstraint: Constraint.RelativeToParent(parent => animationsFinished ? 0 : parent.Width * startXModifier),
                    yConstraint: Constraint.Constant(0.0),
                    widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                    heightConstraint: Constraint.RelativeToParent(parent => parent.Height)
                );
            }
            
            CurrentView = newView;
            
            // Both views are snapped to their start bounds so that LayoutTo animates from known
            // positions.
            newView.Layout(inRect);
            oldOuterView.Layout(centerRect);
            
            var animateOutTask = oldOuterView.LayoutTo(outRect, 250, Easing.CubicInOut);
            var finalizeRect = newView.LayoutTo(centerRect, 250, Easing.CubicInOut);
            // The action runs on the main thread alongside the animations; the switch waits for
            // it, and any exception it raises reaches this method.
            var beforeViewActionTask = Task.Run(async () =>
            {
                if (beforeViewAction != null)
                {
                    await Task.Delay(1);
                    var tcs = new TaskCompletionSource<bool>();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            await beforeViewAction.Invoke();
                            tcs.SetResult(true);
                        }
                        catch (Exception e)
                        {
                            tcs.SetException(e);
                        }
                    });
                    await tcs.Task;
                }
            });
            // All three tasks must finish before the flag flips and the old view is pruned, so a
            // slow callback delays the cleanup.
            await Task.WhenAll(animateOutTask, finalizeRect, beforeViewActionTask);

            animationsFinished = true;

            RemoveUnusedViews(newView);
        }

        /// <summary>
        /// Adds a view with the given constraints and makes it current, with no animation and no
        /// size requests.
        /// </summary>
        private void AddNewViewToStack
        (
            ContentView newView,
            Constraint xConstraint,
            Constraint yConstraint,
            Constraint widthConstraint,
            Constraint heightConstraint)
        {
            ContainerStack.Children.Add(
                newView,
                xConstraint: xConstraint,
                yConstraint: yConstraint,
                widthConstraint: widthConstraint,
                heightConstraint: heightConstraint
            );

            CurrentView = newView;
        }

        /// <summary>
        /// Swaps the view in place: the new view is pinned to fill the container, then every other
        /// child is pruned.
        /// </summary>
        public override void RefreshView(ContentView newView)
        {
            AddNewViewToStack(
                newView,
                Constraint.Constant(0.0),
                Constraint.Constant(0.0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
            );

            RemoveUnusedViews(newView);
        }

        private void RemoveUnusedViews(ContentView newView)
        {
            var count = ContainerStack.Children.Count;

            // A single child, or none, leaves nothing to prune.
            if (count <= 1)
            {
                return;
            }

            // The loop runs from the end so that RemoveAt never shifts a child that is still to be
            // visited.
            for (var i = count - 1; i > -1; i--)
            {
                if (ContainerStack.Children[i] == newView)
                {
                    continue;
                }

                // A preserved view survives, hidden, while the navigator still holds its key as
                // current or historical; otherwise, like any other view, its binding context gets
                // Cleanup when it implements ICleanup, and the view is removed.
                if (ContainerStack.Children[i] is IPreserveStateOfView providingLife)
                {
                    if (!this._navigator.IsAnyKeyCurrentOrHistorical(providingLife.ViewNavigationTypeKey))
                    {
                        (ContainerStack.Children[i].BindingContext as ICleanup)?.Cleanup();
                        ContainerStack.Children.RemoveAt(i);
                    }
                    else
                    {
                        //retain the child but make it invisible
                        ContainerStack.Children[i].IsVisible = false;
                    }
                }
                else
                {
                    (ContainerStack.Children[i].BindingContext as ICleanup)?.Cleanup();
                    ContainerStack.Children.RemoveAt(i);
                }
            }
        }
    }
}
