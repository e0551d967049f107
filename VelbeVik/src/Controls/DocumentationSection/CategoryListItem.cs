/*
 * Shows one row of a category tree with a checkbox, a title and, when it has child rows, an expand
 * arrow drawn with SkiaSharp. Binding a CategoryListItemContext builds one nested CategoryListItem
 * per element. Each child's ItemSizeChanged is re-raised on this row, so a size change at any
 * depth reaches the outermost listener. Tapping the row loads the next level of contexts from the
 * navigation and content repositories, once per context, then toggles expansion. OnGoodLayout then
 * stacks the visible child rows beneath the header. Checkbox changes are written back to the
 * context and run SearchCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Resources;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using Xamarin.Forms;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace VelbeVik.Controls.DocumentationSection
{
    public class CategoryListItem : TileButton2
    {
        private readonly ExtendedLabel _titleLabel;
        private readonly CheckBox _checkBox;
        /// <summary>
        /// Child rows for the bound context's Elements, in the same order. Each one is also in
        /// Children, and the last one has its separator hidden.
        /// </summary>
        private readonly List<CategoryListItem> _categoryListItems;

        private static readonly ImageProxy HideIcon = SvgImageProvider.ExpandDownIcon;
        private static readonly ImageProxy ExpandIcon = SvgImageProvider.ExpandArrowIcon;

        /// <summary>
        /// Swapped between HideIcon and ExpandIcon on each toggle. Its width is also taken from the
        /// title's available width in OnGoodLayout.
        /// </summary>
        private ImageProxy _expandIcon;

        private bool _isExpanded;
        private string _title;
        /// <summary>
        /// Header height computed in OnGoodLayout. Draw uses it to centre the arrow vertically, so
        /// the arrow is placed correctly only after a layout pass.
        /// </summary>
        private double _maxControlHeight;

        public CategoryListItem()
        {
            ClearAllViews();
            BackgroundColor = Color.Transparent;
            _titleLabel = new ExtendedLabel
            {
                TextColor = Colors.BaseTextColor(),
                AutomationId = "CategoryListItem_TitleLabel",
                HorizontalTextAlignment = TextAlignment.Start,
                FontStyle = FontStyleProvider.FSListViewItemSubtitle
            };
            Children.Add(_titleLabel);
            
            _expandIcon = ExpandIcon;

            
            _checkBox = new CheckBox
            {
                IsEnabled = true,
                BackgroundColor = Color.Transparent,
                AutomationId = "CategoryListItem_CheckBox"
            };
            _checkBox.SelectionChanged += CheckBoxOnSelectionChanged;
            Children.Add(_checkBox);

            _categoryListItems = new List<CategoryListItem>();

            // The can-execute delegate is true only while child rows exist, so leaf rows do not
            // toggle.
            Command = new DelegateCommand(() =>
            {
                if (this.BindingContext is CategoryListItemContext context)
                {
                    // Child rows already exist from binding, so this loads one level deeper: the
                    // children's Elements. The rows shown by expanding then have their own
                    // sub-items. Setting ElementsAlreadyLoaded afterwards makes later taps skip
                    // the queries.
                    if (context.ElementsAlreadyLoaded == false)
                    {
                        using (var unitOfWork = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                        {
                            var navigationItemRepository = new NavigationItemRepository(unitOfWork);
                            var contentItemRepository = new ContentItemRepository(unitOfWork);
                            foreach (var childItemContext in context.Elements)
                            {
                                // Costs one child lookup per child context plus one GetByKey per
                                // grandchild. For example, 3 children with 4 sub-items each give 3
                                // lookups and 12 GetByKey calls.
                                var subNavItems = navigationItemRepository.GetChildNavigationItems(childItemContext.ContentKey.ContentKey);

                                var list = new List<CategoryListItemContext>();

                                foreach (var subNavItem in subNavItems)
                                {
                                    list.Add(new CategoryListItemContext
                                    {
                                        Title = contentItemRepository.GetByKey(subNavItem.ContentKey)?.Title,
                                        ContentKey = new CategoryListContentKey(subNavItem.ContentKey, true, false),
                                        ExcuteSearch = SearchCommand,
                                        Parent = childItemContext,
                                    });
                                }
                                // If the context raises PropertyChanged for Elements, the bound
                                // child row appends sub-rows in ContextOnPropertyChanged.
                                childItemContext.Elements = list;
                            }

                            context.ElementsAlreadyLoaded = true;
                        }
                    }
                }

                _isExpanded = !_isExpanded;
                _expandIcon = _isExpanded ? HideIcon : ExpandIcon;
                foreach (var categoryListItem in _categoryListItems)
                {
                    categoryListItem.IsVisible = _isExpanded;
                }
                // Redraws the swapped arrow and re-measures the row. Raising ItemSizeChanged with
                // null args tells the outer listener that the row's height changed.
                MakeDirty();
                this.InvalidateMeasure();
                ItemSizeChanged?.Invoke(this, null);
            }, () => _categoryListItems.Any());
        }

        private void CheckBoxOnSelectionChanged(object checkBox, bool isSelected)
        {
            if (this.BindingContext is CategoryListItemContext context)
            {
                // Skips the write and the search when the values already match. This avoids a
                // second search when Selected is set from the context and the checkbox reports the
                // change back.
                if (context.IsSelected != isSelected)
                {
                    context.IsSelected = isSelected;
                    SearchCommand?.Execute(null);
                }
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                // A null title keeps the label's previous text.
                if (_title != null)
                {
                    _titleLabel.Text = _title;
                }
            }
        }

        public bool Selected
        {
            get => _checkBox.Selected;
            set
            {
                if (value == _checkBox.Selected)
                {
                    return;
                }

                _checkBox.Selected = value;
            }
        }

        public DelegateCommand SearchCommand { get; set; }
        public event EventHandler ItemSizeChanged;

        public bool HideSeparator { get; set; }

        /// <summary>
        /// Draws the separator half a scaled unit above the bottom, inset StandardSpace on both
        /// sides. The arrow is drawn only for rows with children. Its x is the icon width from the
        /// left in right-to-left layouts, or flush right otherwise. It is centred in the header
        /// height, not the full expanded height.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            if (HideSeparator == false)
            {
                canvas.DrawLine(new SKPoint(AppConstants.StandardSpace, e.Info.Height - ScaleDimension(0.5f)), new SKPoint(e.Info.Width - AppConstants.StandardSpace, e.Info.Height - ScaleDimension(0.5f)), Colors.BorderColor().ToSKColor().ToPaint());
            }

            if (_categoryListItems.Any())
            {
                _expandIcon?.DrawIcon(canvas, false, new SKPoint((float)(IsRightToLeft ? _expandIcon.ImageSize.Width : (Width - _expandIcon.ImageSize.Width)), (float)(_maxControlHeight - _expandIcon.ImageSize.Height) / 2));
            }
        }

        /// <summary>
        /// Hides the base property so the checkbox visibility changes with the row. It takes effect
        /// only when called through a CategoryListItem reference, as the toggle and layout loops
        /// do.
        /// </summary>
        public new bool IsVisible
        {
            get => base.IsVisible;
            set
            {
                if (value != base.IsVisible)
                {
                    _checkBox.IsVisible = value;
                    base.IsVisible = value;
                }
            }
        }

        /// <summary>
        /// The header height is the largest of: checkbox height plus 2×StandardSpace, title height
        /// plus 2×StandardSpace, and MenuItemHeight. Example: space 8, checkbox 24, title 20,
        /// MenuItemHeight 44 gives max(40, 36, 44) = 44, so the title sits at (44 − 20) / 2 = 12.
        /// When expanded, child heights are added below the header.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var checkBoxSize = _checkBox.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
            // The title gets the width left after two StandardSpace gaps, the checkbox and the
            // arrow icon.
            var titleLabelSize = _titleLabel.Measure(width - 2 * AppConstants.StandardSpace - checkBoxSize.Width - _expandIcon.ImageSize.Width, double.PositiveInfinity).Request;

            _maxControlHeight = Math.Max(Math.Max(2 * AppConstants.StandardSpace + checkBoxSize.Height, 2 * AppConstants.StandardSpace + titleLabelSize.Height), AppConstants.MenuItemHeight);

            double currentHeight = (_maxControlHeight - titleLabelSize.Height) / 2;

            if (shouldLayout)
            {
                _titleLabel.Layout(GetBounds(2 * AppConstants.StandardSpace + checkBoxSize.Width, currentHeight, titleLabelSize.Width, titleLabelSize.Height));
                _checkBox.Layout(GetBounds(AppConstants.StandardSpace, (_maxControlHeight - checkBoxSize.Height) / 2, checkBoxSize.Width, checkBoxSize.Height));
            }

            currentHeight = _maxControlHeight;
            if (_isExpanded)
            {
                foreach (var categoryListItem in _categoryListItems)
                {
                    // Children get the width minus the checkbox width and are placed at x =
                    // checkbox width, so each nesting level is indented one checkbox further.
                    var measured = categoryListItem.Measure(width - checkBoxSize.Width, double.PositiveInfinity).Request;
                    if (shouldLayout)
                    {
                        categoryListItem.IsVisible = true;
                        categoryListItem.Layout(GetBounds(checkBoxSize.Width, currentHeight, measured.Width, measured.Height));
                    }

                    currentHeight += measured.Height;
                }
            }
            else
            {
                // When collapsed, the children are hidden and the height is the header alone.
                foreach (var categoryListItem in _categoryListItems)
                {
                    categoryListItem.IsVisible = false;
                }
            }

            // Rounded, then cast to int for the returned height.
            currentHeight = Math.Round(currentHeight);


            return new Size(width, (int)currentHeight);
        }
        
        /// <summary>
        /// Subscribes to the new context's PropertyChanged and adopts its search command. It then
        /// replaces every child row with a fresh one per element, numbering AutomationIds from 0.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (this.BindingContext is CategoryListItemContext context)
            {
                context.PropertyChanged += ContextOnPropertyChanged;
                this.SearchCommand = context.ExcuteSearch;

                foreach (var subView in _categoryListItems)
                {
                    Children.Remove(subView);
                }
                _categoryListItems.Clear();
                this.Title = context.Title;
                // Writing the checkbox may raise SelectionChanged. The handler sees that the
                // context already matches, so no search runs.
                this.Selected = context.IsSelected;
                var currentIndex = 0;
                foreach (var item in context.Elements)
                {
                    var subView = new CategoryListItem
                    {
                        BindingContext = item,
                        AutomationId = $"CategoryListItem{currentIndex++}"
                    };
                    // Relays nested size changes with the original sender, so the outer listener
                    // sees which row changed.
                    subView.ItemSizeChanged += (sender, args) => { ItemSizeChanged?.Invoke(sender, args); };
                    Children.Add(subView);
                    _categoryListItems.Add(subView);
                }

                var lastItem = _categoryListItems.LastOrDefault();
                if (lastItem != null)
                {
                    lastItem.HideSeparator = true;
                }
            }

            base.OnBindingContextChanged();
        }

        /// <summary>
        /// An IsSelected change is mirrored into the checkbox. An Elements change appends a row for
        /// every element without removing existing rows, and continues the AutomationId numbering
        /// from the current count.
        /// </summary>
        private void ContextOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(CategoryListItemContext.IsSelected))
            {
                if (sender is CategoryListItemContext context)
                {
                    _checkBox.Selected = context.IsSelected;
                }
            }

            if (propertyChangedEventArgs.PropertyName == nameof(CategoryListItemContext.Elements))
            {
                if (this.BindingContext is CategoryListItemContext context)
                {
                    this.Selected = context.IsSelected;
                    var currentIndex = _categoryListItems.Count;
                    foreach (var item in context.Elements)
                    {
                        var subView = new CategoryListItem
                        {
                            AutomationId = $"CategoryListItem{currentIndex++}",
                            BindingContext = item
                        };
                        // Each newly loaded child takes this row's checked state, so sub-items
                        // start out matching the parent.
                        item.IsSelected = context.IsSelected;
                        subView.ItemSizeChanged += (s, args) => { ItemSizeChanged?.Invoke(s, args); };
                        Children.Add(subView);
                        _categoryListItems.Add(subView);
                    }

                    var lastItem = _categoryListItems.LastOrDefault();
                    if (lastItem != null)
                    {
                        lastItem.HideSeparator = true;
                    }
                }
            }
        }
    }
}
