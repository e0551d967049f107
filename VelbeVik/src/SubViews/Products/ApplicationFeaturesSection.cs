/*
 * Shows a collapsible list of feature texts taken from an ApplicationDetailsItem binding context,
 * with a button that switches between a collapsed state (button only) and an expanded state
 * (title, features, then button). Each new binding context rebuilds the feature labels hidden and
 * resets the section to collapsed. Pressing the button flips `_expanded`, updates the button's
 * icon and text, builds a ResizeRequest and raises `OnResize` to weakly subscribed handlers. The
 * request's task animates the button to its new place and shows or hides the labels, while
 * `OnGoodLayout` sizes and places the children for the current state. `_isLayoutBusy` is set while
 * a request's task is pending, and during that time it blocks the command and further requests.
 */
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class ApplicationFeaturesSection : ReusableTileButton, IResizable
    {
        /// <summary>
        /// Animation duration, passed both to `LayoutTo` and to the ResizeRequest, so handlers can
        /// match the section's own animation.
        /// </summary>
        private const uint AnimationLength = 250;
        private readonly IList<ExtendedLabel> _features;
        private readonly ConnectWeakEventManager _eventManager;
        private readonly GoToButton _resizeButton;

        /// <summary>
        /// True while the features are shown; each binding context change sets it back to false.
        /// </summary>
        private bool _expanded;
        /// <summary>
        /// Set when a request is created and cleared only at the end of that request's task; while
        /// set, CanExecute is false and CreateResizeRequest returns null.
        /// </summary>
        private bool _isLayoutBusy;

        public bool ShowFeaturesVisible { get; set; }

        public ApplicationFeaturesSection()
        {
            TitleLabel.Text = "MostImportantFeatures_Title".Localize();
            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            _resizeButton = new GoToButton
            {
                Text = "Applicationview_features_show".Localize(),
                Command = new DelegateCommand(Resize, () => { return !_isLayoutBusy; }),
                Icon = SvgImageProvider.ExpandDownIconRed,
            };

            Children.Add(_resizeButton);

            _features = new List<ExtendedLabel>();
            _eventManager = new ConnectWeakEventManager();
        }

        private double _previousWidth;

        protected override void OnSizeAllocated(double width, double height)
        {
            // The first allocation is skipped because `_previousWidth` is still 0; later width
            // changes of more than one unit invalidate the cached layout.
            if (_previousWidth > 0 && Math.Abs(_previousWidth - width) > 1) //note: android bug...
            {
                MakeDirty();
            }
            _previousWidth = width;

            base.OnSizeAllocated(width, height);
        }

        protected override void OnBindingContextChanged()
        {
            var contextApplication = BindingContext as ApplicationDetailsItem;
            if (contextApplication == null) return;

            // BatchBegin and BatchCommit enclose the removal and re-adding of children, so the
            // whole swap is done as one batch.
            BatchBegin();

            // The old labels are taken out of Children before the list is cleared; otherwise they
            // would stay in the layout with no reference left to remove them.
            foreach (var item in _features)
            {
                Children.Remove(item);
            }

            _features.Clear();

            foreach (var featureText in contextApplication.Features)
            {
                // Labels start hidden and become visible only when an expanding resize task runs.
                var featureLabel = new ExtendedLabel { Text = featureText, FontStyle = FontStyleProvider.FSStandard, IsVisible = false };
                _features.Add(featureLabel);

                Children.Add(featureLabel);
            }

            BatchCommit();

            _expanded = false;

            // With no features, or with ShowFeaturesVisible false, the section is hidden, and
            // `OnGoodLayout` then reports Size.Zero.
            if (_features.Any() && ShowFeaturesVisible)
            {
                IsVisible = true;
            }
            else
            {
                IsVisible = false;
            }
        }

        private void Resize()
        {
            // The state is toggled before the request is built, so the target bounds are computed
            // for the new state.
            _expanded = !_expanded;

            _resizeButton.Icon = _expanded ? SvgImageProvider.ExpandUpIconRed : SvgImageProvider.ExpandDownIconRed;
            //when deviceposition change MakeDirty is needed because of customlayout - note: clear cache invalidates measureOnly pass cache
            MakeDirty();

            _resizeButton.Text = _expanded ? "Applicationview_features_hide".Localize() : "Applicationview_features_show".Localize();

            // This is null when an earlier request is still running, and handlers receive that
            // null as the event argument.
            var resizeRequest = CreateResizeRequest();

            _eventManager.InvokeHandlers(nameof(OnResize), this, resizeRequest);
        }

        private ResizeRequest CreateResizeRequest()
        {
            if (_isLayoutBusy)
            {
                return null;
            }

            _isLayoutBusy = true;

            var resizeButtonSizeKnown = _resizeButton.Measure(Width, Height).Request;
            Rectangle resizeButtonBounds;
            if (_expanded)
            {
                // The button's top equals the height the expanded layout stacks above it. For
                // example, with features 20 and 30 high, title 24 and StandardSpace 8:
                // (20+8)+(30+8)=66 plus 24+16=40 gives y=106, which is the same as
                // `OnGoodLayout`'s 8+24+8+28+38.
                var featuresHeight = _features.Sum(feature => feature.MeasureText(Width - (AppConstants.ContentMargin * 2), double.PositiveInfinity).Height + AppConstants.StandardSpace);
                var titleHeight = TitleLabel.MeasureText(Width, Height).Height + AppConstants.StandardSpace * 2;
                resizeButtonBounds = GetBounds(new Point(AppConstants.ContentMargin, featuresHeight + titleHeight), resizeButtonSizeKnown);
            }
            else
            {
                resizeButtonBounds = GetBounds(new Point(AppConstants.ContentMargin, AppConstants.StandardSpace), resizeButtonSizeKnown);
            }

            // The state is captured so that the task acts on the state this request was built for.
            var expandedSnapshot = _expanded;

            Func<Task> taskBuilder = async () =>
            {
                // When expanding, the button moves down first and the text appears afterwards.
                // When collapsing, the text is hidden before the button moves up, so the labels
                // never overlap the moving button.
                if (expandedSnapshot)
                {
                    await _resizeButton.LayoutTo(resizeButtonBounds, AnimationLength, Easing.SinOut, default(CancellationToken));
                    foreach (var item in _features)
                        item.IsVisible = true;
                    TitleLabel.IsVisible = true;
                }
                else
                {
                    foreach (var item in _features)
                        item.IsVisible = false;
                    TitleLabel.IsVisible = false;
                    await _resizeButton.LayoutTo(resizeButtonBounds, AnimationLength, Easing.SinOut, default(CancellationToken));
                }
                // The flag is released only after the awaited animation has finished, which lets
                // the next toggle build a request.
                _isLayoutBusy = false;
            };

            return new ResizeRequest { AnimationLength = AnimationLength, CreateResizeTaskFunc = taskBuilder };
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (!IsVisible)
                return Size.Zero;
            var endHeight = 0.0;
            var resizeButtonSize = _resizeButton.Measure(width, height).Request;

            if (_expanded)
            {
                endHeight = AppConstants.StandardSpace;
                TitleLabel.IsVisible = true;
                var titleSize = TitleLabel.MeasureText(width, height);
                TitleLabel.Layout(GetBounds(new Point(AppConstants.ContentMargin, endHeight), titleSize));
                endHeight += titleSize.Height;
                endHeight += AppConstants.StandardSpace;

                foreach (var feature in _features)
                {
                    var featureSize = feature.MeasureText(width - (AppConstants.ContentMargin * 2), double.PositiveInfinity);
                    // Sizes are always accumulated so a measure-only pass still returns the right
                    // height, but the features and the button are placed only when `shouldLayout`
                    // is true; the title is placed either way.
                    if (shouldLayout)
                    {
                        feature.Layout(GetBounds(new Point(AppConstants.ContentMargin, endHeight), featureSize));
                    }

                    endHeight += featureSize.Height + AppConstants.StandardSpace;
                }
                if (shouldLayout)
                {
                    _resizeButton.Layout(GetBounds(new Point(AppConstants.ContentMargin, endHeight), resizeButtonSize));
                }
                endHeight += resizeButtonSize.Height;
            }
            else
            {
                // When collapsed, the hidden features are parked on the button's rectangle. The
                // height is the button plus a StandardSpace above and below, for example 40 + 2·8
                // = 56.
                if (shouldLayout)
                {
                    TitleLabel.IsVisible = false;
                    var rectangle = GetBounds(new Point(AppConstants.ContentMargin, AppConstants.StandardSpace), resizeButtonSize);
                    _resizeButton.Layout(rectangle);

                    foreach (var feature in _features)
                    {
                        feature.Layout(rectangle);
                    }
                }
                return new Size(width, resizeButtonSize.Height + AppConstants.StandardSpace * 2);
            }
            return new Size(width, endHeight);
        }

        #region IResizable

        /// <summary>
        /// Handlers are held weakly by `_eventManager`; removal identifies the subscription by the
        /// delegate's Target.
        /// </summary>
        public event EventHandler<ResizeRequest> OnResize
        {
            add { _eventManager.WeakSubscribe(value, nameof(OnResize)); }
            remove { _eventManager.Unsubscribe(value.Target, nameof(OnResize)); }
        }

        #endregion IResizable

        /// <summary>
        /// Puts the button text back to its collapsed "show" label when the control is reused.
        /// </summary>
        public override void RecycleControl()
        {
            base.RecycleControl();
            _resizeButton.Text = "Applicationview_features_show".Localize();
        }
    }
}
