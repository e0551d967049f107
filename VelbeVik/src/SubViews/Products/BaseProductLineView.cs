/*
 * Shows a product line as one scrolling stack: a fixed related-products strip at the top, with
 * groups of controls added and removed below it. A group is one product's details or one
 * product-line level. A change of the view model's product context picks the group by the context
 * type and by _currentLevel, which records the level the last selection came from. The group is
 * created if it is empty, then bound and laid out in one batch. A new group scrolls to its header
 * once the scroller reports a content size, and a reused group scrolls at once. Sub-product and
 * partner loading events drive loading indicators and a full re-layout through RefreshView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Headers;
using VelbeVik.Controls.SubSections;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Products.Partners;
using VelbeVik.SubViews.Products.SubProduct;
using VelbeVik.SubViews.StickyHeader;

using Xamarin.Forms;

using ScrollView = Xamarin.Forms.ScrollView;

namespace VelbeVik.SubViews.Products
{
    /// <summary>
    /// A view which presents either a list of sub-products, or the details of a single product, 
    /// or a product line at level 1 or level 2.
    /// Note that this is used for both one level and two
    /// </summary>
    public abstract class BaseProductLineView : BindableContextBase<ProductLineViewModel>, IStickyHeaderContent
    {
        /// <summary>
        /// Top strip of related products. It stays in the stack for the life of the view, and its
        /// height is used as the scroll offset when a product is shown.
        /// </summary>
        private RelatedProductsControl _relatedProducts;
        
        // Product Index
        private SubProductLinkStack _subProductLinkStack;

        // Current key controls
        private DynamicControlSet _productControls;

        /// <summary>
        /// At most one group per level exists. Each is rebuilt whenever it is found empty, which is
        /// the state after Clear.
        /// </summary>
        private DynamicControlSet _firstLevelProductGroupControls;
        private DynamicControlSet _secondLevelProductGroupControls;
        /// <summary>
        /// Level of the strip the last selection came from: 0 for the top strip, or the level
        /// number passed to a ProductLineControlSet. The switch in ShowProductLineContent reads it.
        /// </summary>
        private int _currentLevel;

        /// <summary>
        /// Each DynamicControlSet reads ScrollerStack in its constructor, so it must be set here,
        /// before any set is created.
        /// </summary>
        protected BaseProductLineView()
        {
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;
        }

        public ScrollView Scroller { get; }
        public BasicDynamicLayout ScrollerStack { get; set; }

        /// <summary>
        /// Casts BindingContext directly, so the cast fails if the context is not a
        /// ProductLineViewModel.
        /// </summary>
        public override IEnumerable<string> Path => new[] { ((ProductLineViewModel)BindingContext).Element.Title };

        #region DynamicControlSet

        /// <summary>
        /// A group of views that are added to the shared scroll stack together. Controls records
        /// which of them Clear must remove again.
        /// </summary>
        private abstract class DynamicControlSet
        {
            protected readonly BaseProductLineView ParentView;
            protected readonly List<View> Controls;
            protected readonly BasicDynamicLayout ScrollerStack;

            protected DynamicControlSet(BaseProductLineView parentView)
            {
                ParentView = parentView ?? throw new ArgumentNullException(nameof(parentView));
                ScrollerStack = parentView.ScrollerStack ?? throw new NullReferenceException(nameof(ScrollerStack));
                Controls = new List<View>();
            }

            /// <summary>
            /// Call after the set's first layout batch. The set then scrolls to its header only
            /// once the scroller's content size changes, which means the new controls have been
            /// measured.
            /// </summary>
            public void InitializeScrolling()
            {
                ParentView.ScrollerBase.PropertyChanged += ScrollerBaseOnPropertyChanged;
            }

            public abstract void BindContext(ProductLineViewModel context);
            public abstract Task ScrollToAsync();

            /// <summary>
            /// Removes only those views that are still in the stack. Afterwards IsEmpty is true, so
            /// the owning view builds a new set on the next show.
            /// </summary>
            public virtual void Clear()
            {
                foreach (var control in Controls)
                {
                    if (ScrollerStack.Children.Contains(control))
                        ScrollerStack.Children.Remove(control);
                }

                Controls.Clear();
            }

            public virtual bool IsEmpty => !Controls.Any();
            
            /// <summary>
            /// The handler removes itself before it scrolls, so one InitializeScrolling call yields
            /// at most one automatic scroll.
            /// </summary>
            async void ScrollerBaseOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
            {
                if (args.PropertyName == ScrollView.ContentSizeProperty.PropertyName)
                {
                    ParentView.ScrollerBase.PropertyChanged -= ScrollerBaseOnPropertyChanged;
                    await ScrollToAsync();
                }
            }
        }

        /// <summary>
        /// Product-detail group. The stack order is header, details, sub-product links, tools,
        /// partners, documents. _features is not placed in the stack; it is reached only through
        /// _details.Features.
        /// </summary>
        private class ProductControlSet : DynamicControlSet
        {
            readonly SubProductLinkStack _subProductLink;
            readonly ProductHeader _header;
            readonly ProductBenefitsSection _features;
            readonly ProductDetailsSection _details;
            readonly DocumentsSection _documents;
            readonly PartnersSection _partnersSection;
            private readonly ToolsLinkStack _toolsLinkStack;

            public ProductControlSet(BaseProductLineView parentView) : base(parentView)
            {
                // The sub-product link stack belongs to the parent view and is reused by each new
                // ProductControlSet. Clear only takes it out of the stack, so the next set can add
                // it back.
                this._subProductLink = ParentView._subProductLinkStack ?? throw new NullReferenceException(nameof(_subProductLink));

                // Control set consists of the product header, features, details, documents, and sub-section product links
                _header = new ProductHeader { BindingContext = null };
                ScrollerStack.Children.Add(_header);

                _features = new ProductBenefitsSection(true) { Title = "ProductPage_FeaturesTitle".Localize()};
                _details = new ProductDetailsSection { Features = _features };
                ScrollerStack.Children.Add(_details);

                ScrollerStack.Children.Add(_subProductLink);

                _toolsLinkStack = new ToolsLinkStack { Text = "ProductFamilyPage_Tools".Localize(), MinimumColumnWidth = 150, FixedButtonHeight = 150, Margin = new Thickness(AppConstants.ContentMargin, AppConstants.StandardSpace, AppConstants.ContentMargin, AppConstants.StandardSpace), IsVisible = true };
                ScrollerStack.Children.Add(_toolsLinkStack);


                this._partnersSection = new PartnersSection { Title = "ProductView_Partners_Title".Localize() };
                ScrollerStack.Children.Add(_partnersSection);

                _documents = new DocumentsSection();
                ScrollerStack.Children.Add(_documents);

                // _features is listed but never added to the stack.
                Controls.AddRange(new View[] { _header, _features, _details, _documents, _subProductLink, _partnersSection, _toolsLinkStack });
            }

            /// <summary>
            /// Returns without binding when ProductContext is not a ProductViewModel.
            /// </summary>
            public override void BindContext(ProductLineViewModel context)
            {
                if (!(context.ProductContext is ProductViewModel childContext))
                    return;

                _features.Items = childContext.Element?.ContentItem?.Features.ToList();
                _details.Text = childContext.Element?.Description;
                _details.IsInSales = childContext.IsInSales;
                // The tools stack gets the outer line context. The other controls get the product
                // context below.
                _toolsLinkStack.BindingContext = context;

                // Products in sales lose documents and sub-product links. Other products get them
                // back in their display positions.
                if (context.IsInSales)
                {
                    Controls.Remove(_documents);
                    ScrollerStack.Children.Remove(_documents);

                    Controls.Remove(_subProductLink);
                    ScrollerStack.Children.Remove(_subProductLink);
                }
                else
                {
                    // The Contains checks stop a repeated non-sales bind from inserting the views
                    // twice. Each view goes back into its place in the order: links after
                    // _details, documents after _partnersSection.
                    if (!Controls.Contains(_subProductLink))
                    {
                        Controls.Add(_subProductLink);
                        ScrollerStack.Children.Insert(ScrollerStack.Children.IndexOf(_details) + 1, _subProductLink);
                    }

                    if (!Controls.Contains(_documents))
                    {
                        Controls.Add(_documents);
                        ScrollerStack.Children.Insert(ScrollerStack.Children.IndexOf(_partnersSection) + 1, _documents);
                    }
                }

                // bind all but the subProduct link stack to the child context
                foreach (var control in Controls.Where(x => !(x is SubProductLinkStack) && x != _toolsLinkStack))
                {
                    control.BindingContext = childContext;
                }

                // Binding the sub-product links and partners also starts their loading commands
                // when the product calls for them.
                BindSubProductLinkStack(childContext);
                BindPartnersSection(childContext);
            }

            /// <summary>
            /// Example: with the header 900 units down the stack and the top related-products strip
            /// 300 high, the scroller moves to y = 600.
            /// </summary>
            public override async Task ScrollToAsync()
            {
                var indexForHeader = ScrollerStack.Children.IndexOf(_header);
                var offsetOfControl = Utilities.DynamicLayoutOffsetHelper.GetOffsetToItemAtIndex(ScrollerStack, indexForHeader);
                var relatedHeight = ParentView._relatedProducts.Height;

                // Yields once before the scroll request is sent.
                await Task.Delay(1);
                await ParentView.ScrollerBase.ScrollToAsync(0, offsetOfControl - relatedHeight, true);
            }

            /// <summary>
            /// The parent's handlers are always removed first and re-added only when products are
            /// shown. A hidden link stack therefore gets no loading events from this context.
            /// </summary>
            void BindSubProductLinkStack(SubProductLinkingViewModel context)
            {
                // Unbind first, to prevent double-subscriptions
                context.SubProductLinkItemsChanging -= ParentView.SubProductLinkStackChanging;
                context.SubProductLinkItemsChanged -= ParentView.SubProductLinkStackChanged;
                context.LoadingLinkItemsFailed -= ParentView.SubProductLinkStackFailed;

                // Only do work when the element ShouldDisplayProducts
                if (context.Element.ContentItem.ProductDetails.ShouldDisplayProducts)
                {
                    // Visibility is controlled by content, not context
                    ParentView._subProductLinkStack.IsVisible = true;
                    ParentView._subProductLinkStack.BindingContext = context;

                    // Add event observers for change/loading
                    context.SubProductLinkItemsChanging += ParentView.SubProductLinkStackChanging;
                    context.SubProductLinkItemsChanged += ParentView.SubProductLinkStackChanged;
                    context.LoadingLinkItemsFailed += ParentView.SubProductLinkStackFailed;
                    
                    // Send a command to load linked elements in the product family...
                    context.LoadSubProductLinksCommand.Execute(null);
                }
                else
                {
                    ParentView._subProductLinkStack.IsVisible = false;
                }
            }

            /// <summary>
            /// Remove-then-add keeps exactly one subscription per handler, however often the same
            /// context is bound.
            /// </summary>
            void BindPartnersSection(BaseProductViewModel context)
            {
                context.PartnersChanging -= PartnerSectionOnPartnersChanging;
                context.PartnersChanging += PartnerSectionOnPartnersChanging;

                context.PartnersChanged -= PartnerSectionOnPartnersChanged;
                context.PartnersChanged += PartnerSectionOnPartnersChanged;

                _partnersSection.IsVisible = context.ShouldShowPartners;
                if (context.ShouldShowPartners)
                {
                    context.LoadPartnersCommand.Execute(null);
                }
            }

            void PartnerSectionOnPartnersChanging(object sender, EventArgs e)
            {
                _partnersSection.StartLoading();
            }

            /// <summary>
            /// RefreshView is needed because the loaded partners change the section's height.
            /// </summary>
            void PartnerSectionOnPartnersChanged(object sender, EventArgs e)
            {
                _partnersSection.EndLoading();
                ParentView.RefreshView();
            }
        }

        /// <summary>
        /// Product-line group made of a title bar, a description and a related-products strip for
        /// one level. The level number passed in becomes _currentLevel when an item in this strip
        /// is chosen.
        /// </summary>
        private class ProductLineControlSet : DynamicControlSet
        {
            readonly ProductTitleBar _header;
            readonly DescriptionSection _description;
            readonly RelatedProductsControl _relatedProducts;

            public ProductLineControlSet(BaseProductLineView parentView, int level) : base(parentView)
            {
                // Control set consists of the product header, description, and 
                // related products frame

                _header = new ProductTitleBar(true);
                ScrollerStack.Children.Add(_header);

                _description = new DescriptionSection();
                ScrollerStack.Children.Add(_description);

                _relatedProducts = new RelatedProductsControl
                {
                    ProductSelectedCommand = new DelegateCommand(x =>
                    {
                        // Register which level we are clicking on, so the item can navigate
                        // TO the appropriate level
                        ParentView._currentLevel = level;
                        ParentView.OnProductSelected(x);
                    })
                };
                ScrollerStack.Children.Add(_relatedProducts);

                Controls.AddRange(new View[] { _header, _description, _relatedProducts });
            }

            /// <summary>
            /// Returns without binding when ProductContext is not a ProductLineViewModel.
            /// </summary>
            public override void BindContext(ProductLineViewModel context)
            {
                if (!(context.ProductContext is ProductLineViewModel productContext))
                    return;

                _header.Title = productContext.Element?.Title;
                _header.Subtitle = productContext.Element?.SubTitle;
                _description.Text =
                    string.IsNullOrWhiteSpace(productContext.Element?.Description) ? "Placeholder text" : productContext.Element?.Description;

                foreach (var control in Controls)
                {
                    control.BindingContext = productContext;
                }
            }

            /// <summary>
            /// The target is clamped to the largest scroll position. Example: content 2000 high,
            /// scroller 800 high and raw offset 1500 give min(1200, 1500) = 1200.
            /// </summary>
            public override async Task ScrollToAsync()
            {
                var controlIndex = ScrollerStack.Children.IndexOf(_header);
                var offsetOfControl = Utilities.DynamicLayoutOffsetHelper.GetOffsetToItemAtIndex(ScrollerStack, controlIndex);
                var relatedHeight = _relatedProducts.Height;

                var rawOffset = offsetOfControl - relatedHeight;
                var pageHeight = ParentView.ScrollerBase.Content.Height;
                var scrollerHeight = ParentView.ScrollerBase.Height;
                var correctedToScroll = Math.Min(pageHeight - scrollerHeight, rawOffset);

                await Task.Delay(1);
                await ParentView.ScrollerBase.ScrollToAsync(0, correctedToScroll, true);
            }
        }

        #endregion

        /// <summary>
        /// The sub-product link stack is only created here. The first ProductControlSet adds it to
        /// the stack.
        /// </summary>
        protected override void AddContent()
        {
            _relatedProducts = new RelatedProductsControl
            {
                ProductSelectedCommand = new DelegateCommand(x =>
                {
                    // Register which level we are clicking on
                    // set this to 0 as we always start on 0
                    _currentLevel = 0;
                    OnProductSelected(x);
                })
            };

            ScrollerStackBase.Children.Add(_relatedProducts);

            _subProductLinkStack = new SubProductLinkStack
            {
                Text = "ProductFamilyPage_Products2".Localize(),
                MinimumColumnWidth = 150,
                FixedButtonHeight = 150,
                Margin = new Thickness(AppConstants.ContentMargin, AppConstants.StandardSpace, AppConstants.ContentMargin, AppConstants.StandardSpace),
                IsVisible = true
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is ProductLineViewModel context))
                return;

            // Once the handler is attached, later ProductContext changes go to
            // OnProductContextChanged. Clearing removes any groups left from the previous context.
            context.ProductContextChanged += OnProductContextChanged;

            // Clear controls
            ClearAllDynamicControls();
        }

        /// <summary>
        /// Sends product contexts to ShowProductContent and product-line contexts to
        /// ShowProductLineContent. Any other type is ignored.
        /// </summary>
        protected async void OnProductContextChanged(object sender, EventArgs eventArgs)
        {
            if (!(BindingContext is ProductLineViewModel context))
                return;

            if (context.ProductContext is ProductViewModel)
            {
                await ShowProductContent(context);
            }
            else if (context.ProductContext is ProductLineViewModel)
            {
                await ShowProductLineContent(context);
            }
        }

        /// <summary>
        /// Line groups are cleared only when the selection came from the top strip (level 0). A
        /// selection from inside a line group keeps that group in the stack above the product
        /// controls.
        /// </summary>
        private async Task ShowProductContent(ProductLineViewModel context)
        {
            if (!(context?.ProductContext is ProductViewModel)) return;
            ScrollerStackBase.BatchBegin();

            // Reset these, they will be created again as needed...
            if (_currentLevel == 0)
            {
                _firstLevelProductGroupControls?.Clear();
                _secondLevelProductGroupControls?.Clear();
            }

            var isEmpty = false;

            // Create control set if it doesn't exist...
            if (_productControls?.IsEmpty ?? true)
            {
                // A new set adds its controls to the end of the stack, below any line groups still
                // present.
                _productControls = new ProductControlSet(this);
                isEmpty = true;
            }

            _productControls.BindContext(context);

            // MakeDirty inside the batch makes the commit re-lay out the stack with the changed
            // children.
            ScrollerStackBase.MakeDirty();
            ScrollerStackBase.BatchCommit();

            // A new set waits for its first content-size change before scrolling. A reused set is
            // already laid out, so it scrolls now.
            if (isEmpty)
            {
                _productControls.InitializeScrolling();
            }
            else
            {
                await _productControls.ScrollToAsync();
            }
        }

        /// <summary>
        /// Example: a pick in the top strip (_currentLevel 0) shows the first-level group and drops
        /// the second. A pick in the first-level group (_currentLevel 1) keeps the first group and
        /// fills the second-level group below it.
        /// </summary>
        private async Task ShowProductLineContent(ProductLineViewModel context)
        {
            if (!(context?.ProductContext is ProductLineViewModel)) return;
            ScrollerStackBase.BatchBegin();

            _productControls?.Clear();

            DynamicControlSet currentControls = null;

            var isEmpty = false;

            // For any level other than 0 or 1, no group is bound and currentControls stays null.
            // isEmpty is then false and the null-conditional call skips scrolling.
            switch (_currentLevel)
            {
                case 0:
                    if (_firstLevelProductGroupControls?.IsEmpty ?? true)
                    {
                        _firstLevelProductGroupControls = new ProductLineControlSet(this, 1);
                        isEmpty = true;
                    }

                    _secondLevelProductGroupControls?.Clear();
                    _firstLevelProductGroupControls.BindContext(context);
                    currentControls = _firstLevelProductGroupControls;
                    break;
                case 1:
                    if (_secondLevelProductGroupControls?.IsEmpty ?? true)
                    {
                        _secondLevelProductGroupControls = new ProductLineControlSet(this, 2);
                        isEmpty = true;
                    }

                    _secondLevelProductGroupControls.BindContext(context);
                    currentControls = _secondLevelProductGroupControls;
                    break;
                default:
                    break;
            }

            ScrollerStackBase.MakeDirty();
            ScrollerStackBase.BatchCommit();

            if (isEmpty)
            {
                currentControls.InitializeScrolling();
            }
            else
            {
                var scrollTask = currentControls?.ScrollToAsync();
                if (scrollTask != null)
                    await scrollTask;
            }
        }

        /// <summary>
        /// Clears all three group slots in one batch. The top related-products strip stays.
        /// </summary>
        protected void ClearAllDynamicControls()
        {
            ScrollerStackBase.BatchBegin();
            _productControls?.Clear();
            _firstLevelProductGroupControls?.Clear();
            _secondLevelProductGroupControls?.Clear();
            ScrollerStackBase.BatchCommit();
        }

        /// <summary>
        /// Ignores anything that is not a NavigationElement. The command in the view model performs
        /// the navigation.
        /// </summary>
        protected void OnProductSelected(object obj)
        {
            if (!(obj is NavigationElement navItem)) return;

            // Trigger the related command
            Context.ShowProductCommand?.Execute(navItem);
        }

        void SubProductLinkStackChanging(object sender, EventArgs e)
        {
            _subProductLinkStack.StartLoading();
        }

        void SubProductLinkStackChanged(object sender, EventArgs e)
        {
            _subProductLinkStack.EndLoading();
            RefreshView();
        }

        /// <summary>
        /// Shows the failure message in the link stack in place of tiles, then re-lays out the
        /// page.
        /// </summary>
        void SubProductLinkStackFailed(object sender, string message)
        {
            _subProductLinkStack.DisplayInfo(message);
            RefreshView();
        }

        /// <summary>
        /// Every reusable tile in the stack and the top related-products strip is recycled before
        /// the forced layout, so sizes are measured again from the current content.
        /// </summary>
        public void RefreshView()
        {
            foreach (var tile in ScrollerStackBase.Children.OfType<IReusableTileButton>())
                tile.RecycleControl();

            _relatedProducts.RecycleControl();

            ScrollerStackBase.MakeDirty();

            ForceLayout();
        }

        /// <summary>
        /// Marks the item only in the top related-products strip, not in any line group's strip.
        /// </summary>
        public void SelectSubProduct(NavigationElement navigationItem)
        {
            _relatedProducts.SelectItem(navigationItem);
        }
    }
}
