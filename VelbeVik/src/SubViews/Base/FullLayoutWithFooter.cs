/*
 * Lays out a screen with a first child that stretches to fill space, further children stacked
 * above it inside the safe area, and an optional footer that slides in from the bottom. ShowFooter
 * and HideFooter animate the footer and resize the stretched child by DeltaHeight. A lock-guarded
 * flag allows one animation at a time and stops LayoutChildren from moving the footer
 * mid-animation. Layout passes record FooterRequestHeight, which the animations rely on, and a
 * SafeArea change forces a new pass.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base;
using VelbeVik.Controls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;

using Xamarin.Forms;

namespace VelbeVik.SubViews.Base
{
    public class FullLayoutWithFooter : AbsoluteLayout
    {
        private readonly object _animationLock = new object();
        private View _footer;
        private bool _animationInProgress;
        protected double FooterRequestHeight;

        protected bool FooterEnabled { get; set; }

        /// <summary>
        /// Defaults to the first child that is not the footer; since the footer is appended last,
        /// this is normally the first child.
        /// </summary>
        protected virtual View StretchedChild => Children.FirstOrDefault(x => Footer == null || x!=Footer);

        /// <summary>
        /// Skips the first child, which is expected to be the stretched child; the footer is
        /// filtered out during layout.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerable<View> LayoutableChildren => Children.Skip(1);

        /// <summary>
        /// Animations need a footer and at least one other child.
        /// </summary>
        protected virtual bool CanPerform => Footer != null && Children.Count > 1;

        protected virtual double DeltaHeight => FooterRequestHeight;

        /// <summary>
        /// This is the height reserved at the bottom for the footer. It is the footer height
        /// including the bottom safe area while the footer is shown, and zero otherwise.
        /// </summary>
        protected virtual double BottomSectionCurrentHeight
        {
            get
            {
                if (!FooterEnabled)
                {
                    return 0;
                }
                return FooterRequestHeight;
            }
        }

        /// <summary>
        /// Setting replaces any previous footer and appends the new one as the last child, so it
        /// draws above the others.
        /// </summary>
        public View Footer
        {
            get => _footer;
            set
            {
                if (_footer != null)
                {
                    Children.Remove(_footer);
                }
                _footer = value;
                if (_footer != null)
                {
                    Children.Insert(Children.Count, _footer);
                }
            }
        }

        public event EventHandler FooterHidden;

        /// <summary>
        /// Returns at once if the footer is already shown or another animation holds the flag.
        /// FooterEnabled is set before the animation, so a layout pass during it already reserves
        /// footer space.
        /// </summary>
        public virtual async Task ShowFooter()
        {
            if (!CanPerform || FooterEnabled)
            {
                return;
            }
            lock (_animationLock)
            {
                if (_animationInProgress)
                {
                    return;
                }
                _animationInProgress = true;
            }
            FooterEnabled = true;
            var animateFooterShown = LayoutHelper.LayoutTo(_footer, new Rectangle(0, Height - FooterRequestHeight, Width, FooterRequestHeight), 250u, Easing.CubicInOut);
            var animateStretchedChild = LayoutHelper.LayoutTo(StretchedChild, new Rectangle(StretchedChild.X, StretchedChild.Y, StretchedChild.Width, StretchedChild.Height - DeltaHeight), 250u, null);
            await Task.WhenAll(animateFooterShown, animateStretchedChild);
            lock (_animationLock)
            {
                _animationInProgress = false;
            }
        }

        /// <summary>
        /// Slides the footer below the bottom safe area and grows the stretched child back.
        /// FooterHidden is raised only after the animation completes and the flag is released.
        /// </summary>
        public virtual async Task HideFooter()
        {
            if (!CanPerform || !FooterEnabled)
            {
                return;
            }
            lock (_animationLock)
            {
                if (_animationInProgress)
                {
                    return;
                }
                _animationInProgress = true;
            }
            FooterEnabled = false;
            var animateFooterHidden = LayoutHelper.LayoutTo(_footer, new Rectangle(0, Height + SafeArea.Bottom, Width, FooterRequestHeight), 250u, Easing.CubicInOut);
            var animateStretchedChild = LayoutHelper.LayoutTo(StretchedChild, new Rectangle(StretchedChild.X, StretchedChild.Y, StretchedChild.Width, StretchedChild.Height + DeltaHeight), 250u, null);
            await Task.WhenAll(animateFooterHidden, animateStretchedChild);
            lock (_animationLock)
            {
                _animationInProgress = false;
            }
            FooterHidden?.Invoke(this, EventArgs.Empty);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(widthConstraint, HeightRequest), new Size(widthConstraint, HeightRequest));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double posY = 0;
            foreach (View child in LayoutableChildren)
            {
                if (child.IsVisible && child!=Footer)
                {
                    var dynamicChild = child as IDynamicMeasure;
                    if (dynamicChild != null)
                    {
                        var newSize = dynamicChild.GoodMeasure(width - SafeArea.HorizontalMargins - child.Margin.HorizontalThickness, height - posY, MeasureConstraint.None);
                        child.Layout(new Rectangle(SafeArea.Left + child.Margin.Left, posY + child.Margin.Top, width - SafeArea.HorizontalMargins - child.Margin.HorizontalThickness, newSize.Height));
                        posY += newSize.Height + child.Margin.VerticalThickness;
                    }
                    else
                    {
                        child.Layout(new Rectangle(SafeArea.Left + child.Margin.Left, posY + child.Margin.Top, width - SafeArea.HorizontalMargins - child.Margin.HorizontalThickness, child.HeightRequest));
                        posY += child.HeightRequest + child.Margin.VerticalThickness;
                    }
                }
            }
            // For example, a footer measuring 60 with a bottom safe area of 20 gives 80, which
            // places a shown footer at Y 720 in an 800-high layout. Without a footer, the value is
            // just the safe area.
            FooterRequestHeight = Footer != null ? Footer.Measure(width, height).Request.Height + SafeArea.Bottom : SafeArea.Bottom;
            lock (_animationLock)
            {
                // Skipped while an animation runs, so the footer is not snapped out of its
                // animated position.
                if (Footer != null && !_animationInProgress)
                {
                    var footerHiddenMargin = new Rectangle(0, height + SafeArea.Bottom, width, 0);
                    var footerShownMargin = new Rectangle(0, height - FooterRequestHeight, width, FooterRequestHeight);
                    var rect = FooterEnabled ? footerShownMargin : footerHiddenMargin;
                    Footer.Layout(rect);
                }
            }
            LayoutStretchedChild(posY, width, height);
        }

        protected virtual void LayoutStretchedChild(double yPosition, double width, double height)
        {
            if (!Children.Any() || StretchedChild == null)
            {
                return;
            }
            Thickness margin = StretchedChild.Margin;
            if (StretchedChild.IsVisible)
            {
                // The height is what remains below the stacked children, minus the reserved footer
                // height and the vertical margins.
                StretchedChild.Layout(new Rectangle(margin.Right + SafeArea.Left, yPosition + margin.Top, width - margin.HorizontalThickness - SafeArea.HorizontalMargins, height - yPosition - BottomSectionCurrentHeight - margin.VerticalThickness));
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Reacts only to SafeArea changes once the layout has a size, laying out again so the
            // margins and footer position follow the new insets.
            if (propertyName!=nameof(SafeArea) || Width<=0 || Height<=0) return;
            LayoutChildren(0, 0, Width, Height);
        }

        protected sealed override void OnChildMeasureInvalidated() { }
    }
}
