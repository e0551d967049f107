/*
 * Shows a product's description text, an expandable benefits section and a button that switches
 * between collapsed and expanded. The expanded state starts as true on non-phone idioms or when
 * IsInSales is set; on phones the user switches it with the resize button. A switch does not lay
 * out the children itself: Resize builds a ResizeRequest holding precomputed target bounds and an
 * async animation delegate, then raises OnResize so subscribers can run it. _isLayoutBusy blocks
 * further switches until that delegate finishes. Normal layout passes go through OnGoodLayout,
 * which uses the same vertical order of description, features and button, and Features must be
 * assigned before layout because both paths dereference it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.SubSections;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class ProductDetailsSection : ReusableTileButton, IResizable
    {
        /// <summary>
        /// Full animation length; collapse fades use AnimationLength / 3, which is 83 in uint
        /// integer division.
        /// </summary>
        private const uint AnimationLength = 250;

        /// <summary>
        /// Holds OnResize subscribers weakly; Resize invokes them by the name "OnResize", which
        /// must match nameof(OnResize) used when subscribing.
        /// </summary>
        private readonly ConnectWeakEventManager _eventManager;
        private readonly GoToButton _resizeButton;
        private ProductBenefitsSection _features;
        /// <summary>
        /// True while description and features are shown; reset by UpdateIsExpanded and flipped by
        /// Resize.
        /// </summary>
        private bool _expanded;
        private bool _isInSales;
        /// <summary>
        /// Last width passed to OnSizeAllocated, kept to detect real width changes.
        /// </summary>
        private double _previousWidth;
        /// <summary>
        /// Set when a resize request is created and cleared only at the end of its animation
        /// delegate.
        /// </summary>
        private bool _isLayoutBusy;

        public ProductDetailsSection()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
            TitleLabel.LineBreakMode = LineBreakMode.WordWrap;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            TitleLabel.Justify = true;
            TitleLabel.IsSelectable = true;

            // The command's can-execute check returns false while _isLayoutBusy is set.
            _resizeButton = new GoToButton
            {
                AutomationId = "ProductDetailsSectionExpandFeaturesBtn",
                Command = new DelegateCommand(Resize, () => !_isLayoutBusy),
                Icon = SvgImageProvider.ExpandUpIconRed
            };
            Children.Add(_resizeButton);
            // Called after _resizeButton exists because it sets the button's text and icon.
            UpdateIsExpanded();

            _eventManager = new ConnectWeakEventManager();
        }

        /// <summary>
        /// Resets expansion to the default instead of keeping the user's choice: expanded off
        /// phones or in sales, collapsed on phones. Opacity is restored to 1 because the collapse
        /// animation fades the title and features to 0. Features stay hidden even when expanded if
        /// there are no items and no description text.
        /// </summary>
        private void UpdateIsExpanded()
        {
            _expanded = Device.Idiom != TargetIdiom.Phone || _isInSales;
            _resizeButton.Text = _expanded ? "ProductFamilyView_Description_Hide2".Localize() : "ProductFamilyView_Description_Show2".Localize();
            _resizeButton.Icon = _expanded ? SvgImageProvider.ExpandUpIconRed : SvgImageProvider.ExpandDownIconRed;
            TitleLabel.IsVisible = _expanded;
            TitleLabel.Opacity = 1;
            if (_features != null)
            {
                _features.IsVisible = _expanded;
                _features.Opacity = 1;
                if (!_features.Items.Any() && string.IsNullOrEmpty(Text))
                {
                    _features.IsVisible = false;
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The first allocation (_previousWidth still 0) and changes of 1 or less are ignored;
            // for example 400 to 400.5 does nothing, while 400 to 600 calls MakeDirty.
            if (_previousWidth > 0 && Math.Abs(_previousWidth - width) > 1)
            {
                MakeDirty();
            }

            _previousWidth = width;
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Flips _expanded, updates icon and text, then raises OnResize. CreateResizeRequest
        /// returns null while an earlier request is pending, and that null is what handlers then
        /// receive.
        /// </summary>
        private void Resize()
        {
            _expanded = !_expanded;
            _resizeButton.Icon = _expanded ? SvgImageProvider.ExpandUpIconRed : SvgImageProvider.ExpandDownIconRed;
            MakeDirty();
            _resizeButton.Text = _expanded ? "ProductFamilyView_Description_Hide2".Localize() : "ProductFamilyView_Description_Show2".Localize();

            ResizeRequest resizeRequest = CreateResizeRequest();
            _eventManager.InvokeHandlers("OnResize", this, resizeRequest);
        }

        /// <summary>
        /// Computes all target bounds now from the current Width and Height and packages them with
        /// an animation delegate. Only that delegate clears _isLayoutBusy, so the section stays
        /// busy until a handler runs it.
        /// </summary>
        private ResizeRequest CreateResizeRequest()
        {
            if (_isLayoutBusy)
            {
                return null;
            }

            _isLayoutBusy = true;

            // Measured with unbounded height at the width left after safe-area margins and two
            // content margins.
            Size descriptionSize = TitleLabel.MeasureText(Width - SafeArea.HorizontalMargins - AppConstants.ContentMargin * 2, double.PositiveInfinity);
            Size buttonSize = _resizeButton.Measure(Width - 2 * AppConstants.ContentMargin, Height).Request;

            Rectangle featuresBounds;
            Rectangle descriptionBounds;
            Rectangle buttonBounds;

            if (!_expanded)
            {
                // Collapsed: features shrink to zero height at the top. In DescriptionHidden mode
                // the description also gets zero height and the button sits at 2 * StandardSpace;
                // otherwise the description keeps its measured height and the button sits below
                // it, for example at 2 * StandardSpace + 60 + ContentMargin for a 60-high
                // description.
                featuresBounds = new Rectangle(0, 0, Width, 0);
                if (CollapseMode == CollapseMode.DescriptionHidden)
                {
                    descriptionBounds = GetBounds(AppConstants.ContentMargin + SafeArea.Left, 0, Width - AppConstants.ContentMargin * 2, 0);
                    buttonBounds = GetBounds(new Point(AppConstants.ContentMargin, AppConstants.StandardSpace * 2), buttonSize);
                }
                else
                {
                    descriptionBounds = GetBounds(AppConstants.ContentMargin + SafeArea.Left, AppConstants.ContentMargin, descriptionSize.Width, descriptionSize.Height);
                    buttonBounds = GetBounds(new Point(AppConstants.ContentMargin, AppConstants.StandardSpace * 2 + descriptionSize.Height + AppConstants.ContentMargin), buttonSize);
                }
            }
            else
            {
                // Expanded stack: description at ContentMargin, features after a further
                // ContentMargin, button after the features plus 2 * StandardSpace.
                double y = AppConstants.ContentMargin;
                Size featuresSize = _features.Measure(Width - SafeArea.HorizontalMargins, double.PositiveInfinity).Request;

                descriptionBounds = GetBounds(AppConstants.ContentMargin + SafeArea.Left, y, descriptionSize.Width, descriptionSize.Height);
                y += AppConstants.ContentMargin + descriptionSize.Height;
                featuresBounds = GetBounds(0, y, Width, featuresSize.Height);
                y += featuresSize.Height + AppConstants.StandardSpace * 2;
                buttonBounds = GetBounds(new Point(AppConstants.ContentMargin, y), buttonSize);
            }

            // Captured so the delegate animates toward the state its bounds were computed for,
            // even if _expanded changes before it runs.
            bool expandedSnapshot = _expanded;

            Func<Task> resize = async () =>
            {
                // Expanding: elements are made visible at full opacity before moving, so they are
                // seen sliding into place; features stay hidden when there are no items and no
                // text.
                if (expandedSnapshot)
                {
                    _features.Opacity = 1;
                    TitleLabel.Opacity = 1;

                    if (_features.Items.Any() || !string.IsNullOrEmpty(Text))
                    {
                        _features.IsVisible = true;
                    }

                    TitleLabel.IsVisible = true;

                    await Task.WhenAll(LayoutHelper.LayoutTo(_features, featuresBounds, AnimationLength, Easing.SinOut),
                        LayoutHelper.LayoutTo(TitleLabel, descriptionBounds, AnimationLength, Easing.SinOut),
                        LayoutHelper.LayoutTo(_resizeButton, buttonBounds, AnimationLength, Easing.SinOut));
                }
                else
                {
                    // Collapsing: features, and in DescriptionHidden mode the description, fade
                    // over a third of the animation while the button moves; afterwards everything
                    // snaps to its final bounds and the faded views are hidden.
                    bool hideDescription = CollapseMode == CollapseMode.DescriptionHidden;
                    Task descriptionTask = hideDescription ? TitleLabel.FadeTo(0, AnimationLength / 3, Easing.SinOut) : Task.CompletedTask;
                    Task featuresTask = _features.FadeTo(0, AnimationLength / 3, Easing.SinOut);
                    Task buttonTask = LayoutHelper.LayoutTo(_resizeButton, buttonBounds, AnimationLength, Easing.SinOut);
                    await Task.WhenAll(descriptionTask, featuresTask, buttonTask);

                    TitleLabel.Layout(descriptionBounds);
                    _features.Layout(featuresBounds);
                    _resizeButton.Layout(buttonBounds);
                    _features.IsVisible = false;
                    if (hideDescription)
                    {
                        TitleLabel.IsVisible = false;
                    }
                }

                // Both branches end by pinning all three children to the target bounds and
                // clearing the busy flag, which lets the button execute again.
                _features.Layout(featuresBounds);
                TitleLabel.Layout(descriptionBounds);
                _resizeButton.Layout(buttonBounds);
                _isLayoutBusy = false;
            };


            return new ResizeRequest
            {
                AnimationLength = AnimationLength,
                CreateResizeTaskFunc = resize
            };
        }

        /// <summary>
        /// Replacing the view removes the previous one from Children first, so only one features
        /// view is a child at a time; its visibility follows _expanded.
        /// </summary>
        public ProductBenefitsSection Features
        {
            get => _features;
            set
            {
                if (_features != null)
                {
                    Children.Remove(_features);
                }

                _features = value;
                Children.Add(_features);
                _features.IsVisible = _expanded;
            }
        }

        /// <summary>
        /// In sales mode the resize button is hidden and UpdateIsExpanded forces the expanded
        /// state; assigning the current value does nothing.
        /// </summary>
        public bool IsInSales
        {
            get => _isInSales;
            set
            {
                if (value != _isInSales)
                {
                    _isInSales = value;
                    _resizeButton.IsVisible = !value;
                    UpdateIsExpanded();
                }
            }
        }

        /// <summary>
        /// DescriptionVisible keeps the description shown when collapsed; any other value hides it
        /// as well.
        /// </summary>
        public CollapseMode CollapseMode { get; set; }

        /// <summary>
        /// Measures and, only when shouldLayout is true, positions the children; always returns the
        /// height needed. The button is shown only when there is something to expand, meaning
        /// feature items or description text.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            _resizeButton.IsVisible = _features.Items.Any() || !string.IsNullOrEmpty(Text);
            Size buttonSize = _resizeButton.Measure(width - 2 * AppConstants.ContentMargin - SafeArea.HorizontalMargins, height).Request;
            Size descriptionSize = TitleLabel.MeasureText(width - SafeArea.HorizontalMargins - AppConstants.ContentMargin * 2, height);

            // An empty section is treated as collapsed whatever _expanded says.
            if (!_expanded || (!_features.Items.Any() && string.IsNullOrEmpty(Text)))
            {
                _features.IsVisible = false;
                if (shouldLayout)
                {
                    if (CollapseMode == CollapseMode.DescriptionVisible)
                    {
                        TitleLabel.IsVisible = true;
                        TitleLabel.Layout(GetBounds(AppConstants.ContentMargin + SafeArea.Left, AppConstants.ContentMargin, descriptionSize.Width, descriptionSize.Height));
                        if (_features.Items.Any() || !string.IsNullOrEmpty(Text))
                        {
                            _features.Layout(new Rectangle(0, 0, width, 0), SafeArea);
                            _resizeButton.Layout(GetBounds(new Point(AppConstants.ContentMargin + SafeArea.Left, AppConstants.StandardSpace * 2 + descriptionSize.Height + AppConstants.ContentMargin), buttonSize));
                        }
                        else
                        {
                            // With no content the button is laid out at zero size at the origin.
                            _resizeButton.Layout(GetBounds(0, 0, 0, 0));
                        }
                    }
                    else
                    {
                        TitleLabel.IsVisible = false;
                        TitleLabel.Layout(GetBounds(AppConstants.ContentMargin + SafeArea.Left, 0, Width - AppConstants.ContentMargin * 2, 0));
                        _resizeButton.Layout(_features.Items.Any() || !string.IsNullOrEmpty(Text) ? GetBounds(new Point(AppConstants.ContentMargin + SafeArea.Left, AppConstants.StandardSpace * 2), buttonSize) : GetBounds(0, 0, 0, 0));
                    }
                }

                // Collapsed height is padding plus the button. DescriptionVisible also adds the
                // description and a margin.
                double collapsedHeight = AppConstants.StandardSpace * 4 + buttonSize.Height;
                if (CollapseMode == CollapseMode.DescriptionVisible)
                {
                    collapsedHeight += descriptionSize.Height + AppConstants.ContentMargin;
                }

                return new Size(width, collapsedHeight);
            }

            // Same stack as the expanded branch of CreateResizeRequest, plus 2 * StandardSpace
            // below the button. With ContentMargin 16, StandardSpace 8, description 60, features
            // 200 and button 40: y goes 16, 92, 308, and the height is 364.
            double y = AppConstants.ContentMargin;
            SizeRequest featuresSize = _features.Measure(width, height, SafeArea);
            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(AppConstants.ContentMargin + SafeArea.Left, y, descriptionSize.Width, descriptionSize.Height));
            }

            y += AppConstants.ContentMargin + descriptionSize.Height;
            if (shouldLayout)
            {
                _features.Layout(GetBounds(0, y, width, featuresSize.Request.Height), SafeArea);
            }
            y += featuresSize.Request.Height + AppConstants.StandardSpace * 2;

            if (shouldLayout)
            {
                _resizeButton.Layout(GetBounds(new Point(AppConstants.ContentMargin + SafeArea.Left, y), buttonSize));
            }

            y += buttonSize.Height + AppConstants.StandardSpace * 2;
            return new Size(width, y);
        }

        /// <summary>
        /// Only a BaseProductViewModel context updates Text, to its element's description; any
        /// other context leaves Text as it was.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BaseProductViewModel productViewModel = BindingContext as BaseProductViewModel;
            if (productViewModel == null)
            {
                return;
            }

            var element = productViewModel.Element;
            Text = element.Description;
        }

        public event EventHandler<ResizeRequest> OnResize
        {
            add => _eventManager.WeakSubscribe(value, nameof(OnResize));
            // Removal is keyed by the handler's Target object rather than by the delegate itself.
            remove => _eventManager.Unsubscribe(value.Target, nameof(OnResize));
        }

        /// <summary>
        /// Resets expansion so a reused section does not keep the previous item's expanded or
        /// collapsed state.
        /// </summary>
        public override void RecycleControl()
        {
            base.RecycleControl();
            UpdateIsExpanded();
        }
    }

}
