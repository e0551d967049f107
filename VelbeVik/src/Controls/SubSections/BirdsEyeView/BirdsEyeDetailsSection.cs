/*
 * Lays out and paints the expanded details panel for one category. PrepareData turns the
 * category's sub-items into BevSubCategoryButton children grouped into SubCategory sections.
 * OnGoodLayout places each section's title in the first column and its item buttons in the columns
 * after it, and records a divider position under every section. Draw paints those dividers, so it
 * shows the result of the most recent layout pass. The two commands handed to the buttons come
 * from a BirdsEyeViewModel binding context, so that context must be set before PrepareData for the
 * buttons to receive them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using VelbeVik.SubViews.BirdsEye;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace VelbeVik.Controls.SubSections.BirdsEyeView
{
    public class BirdsEyeDetailsSection : Controls.BasicControls.TileButton2
    {
        /// <summary>
        /// Canvas y coordinate under each section, rebuilt on every layout pass and read by Draw.
        /// </summary>
        private readonly List<float> _borderPositionList;
        private readonly Collection<BevSubCategoryButton> _ownChildren;
        private readonly Collection<SubCategory> _sections;
        /// <summary>
        /// Assigned from the binding context. Each button copies the value when it is created, so a
        /// later context change does not reach existing buttons.
        /// </summary>
        private DelegateCommand _showCategoryContentCommand;
        private DelegateCommand _showContentCommand;

        public BirdsEyeDetailsSection()
        {
            _borderPositionList = new List<float>();
            _ownChildren = new Collection<BevSubCategoryButton>();
            _sections = new Collection<SubCategory>();
            BackgroundColor = Colors.ControlsBackgroundColor();
            
            IsClippedToBounds = true;
        }

        protected override bool IsDrawable => true;

        protected override Xamarin.Forms.Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            _borderPositionList.Clear();
            double y = 0;
            float border = AppConstants.StandardSpace * 2;
            double size = 200;
            // Column count is the width divided by a 200-unit target, never below 2: a width of
            // 650 gives 3 columns, and 350 gives 2 after the minimum. Column 0 holds the section
            // title, so numColumns - 1 item buttons fit in each row.
            var numColumns = (int) System.Math.Truncate(width / size);
            numColumns = System.Math.Max(2, numColumns);

            // Equal column width after reserving numColumns + 1 border gaps; the x positions below
            // use column * childrenSize without adding those gaps.
            double childrenSize = (width - (numColumns + 1) * border) / numColumns;

            y += AppConstants.StandardSpace;
            bool heighChanged = false;
            foreach (var section in _sections)
            {                
                var size1 = section.TitleLabel.Measure(childrenSize, double.PositiveInfinity).Request;
                // The title's height seeds the first row's height, so a tall title pushes the
                // first row of items down with it.
                double maxHeight = size1.Height;
             
                section.TitleLabel.Layout(GetBounds(0, y, childrenSize, size1.Height));
                int column = 1;
                foreach (var childLayout in section.Elements)
                {
                    // heighChanged records whether the latest item just closed a row, in which
                    // case y has already moved past that row.
                    heighChanged = false;
                    size1 = childLayout.Measure(childrenSize, double.PositiveInfinity).Request;

                    childLayout.Layout(GetBounds(column * childrenSize, y, childrenSize, size1.Height));

                    if (size1.Height > maxHeight)
                    {
                        maxHeight = size1.Height;
                    }

                    column++;

                    // Wrap back to column 1 once the items reach the last column: with 3 columns,
                    // items 1 and 2 share a row and item 3 starts a new one. maxHeight restarts at
                    // 0, so later rows ignore the title height.
                    if (column >= numColumns)
                    {
                        column = 1;
                        y += maxHeight + border;
                        maxHeight = 0;
                        heighChanged = true;
                    }
                }

                // Close the section's final partial row. If the section ended exactly on a wrap, y
                // already includes that row, and adding again would leave an empty row. A section
                // with no items advances by the title height plus one border.
                if (!heighChanged)
                {
                    y += maxHeight + border;
                }

                // Stored after EmptyTileButton.ScaleDimension so that Draw can use the value
                // directly as a canvas y coordinate.
                _borderPositionList.Add(EmptyTileButton.ScaleDimension(y));
                heighChanged = false;
            }

            return new Xamarin.Forms.Size(width, System.Math.Truncate(y));
        }

        /// <summary>
        /// Rebuilds all buttons and sections for the given category inside one batch. Each sub-item
        /// that is not a product becomes its own section, titled by the sub-item and filled with
        /// that sub-item's children. All product sub-items are gathered into a single trailing
        /// section titled with the category, and that title gets no command.
        /// </summary>
        public void PrepareData(BevCategory category)
        {
            BatchBegin();
            ClearAllViews();
            _ownChildren.Clear();
            _sections.Clear();
            var productNavigationElements = new List<NavigationElement>();

            foreach (var navigationElement in category.SubItems)
            {
                if (navigationElement.ContentItem.Type != ContentType.Product)
                {
                    AddSubCategories(navigationElement);
                }
                else
                {
                    productNavigationElements.Add(navigationElement);
                }
            }

            if (productNavigationElements.Count > 0)
            {
                AppendProducts(productNavigationElements, category);
            }

            // Commit the batch before refreshing so that layout runs over the complete set of new
            // children.
            BatchCommit();
            Refresh();
            ForceLayout();
        }

        /// <summary>
        /// Marks the control dirty and invalidates its layout. BirdsEyeLayout also calls this after
        /// the panel has finished animating open.
        /// </summary>
        public void Refresh()
        {
            MakeDirty();
            this.InvalidateLayout();
        }

        private void AddSubCategories(NavigationElement navigationElement)
        {
            SubCategory subSection = new SubCategory
            {
                TitleLabel = GetButton(true)
            };

            
            subSection.TitleLabel.Text = navigationElement.Title;
            // The title opens the whole sub-category, with the navigation element as its
            // parameter, while item buttons use the content command.
            subSection.TitleLabel.Command = _showCategoryContentCommand;
            subSection.TitleLabel.CommandParameter = navigationElement;
            _ownChildren.Add(subSection.TitleLabel);

            AddSubItemsButtonsToSubcategory(navigationElement, subSection);            
            _sections.Add(subSection);
        }

        private void AddSubItemsButtonsToSubcategory(NavigationElement navigationElement, SubCategory subCategory)
        {
            foreach (var subElement in navigationElement.SubItems)
            {
                var childLayout = GetButton(false);
                childLayout.Text = subElement.Title;
                childLayout.Command = _showContentCommand;
                childLayout.CommandParameter = subElement;
                _ownChildren.Add(childLayout);
                subCategory.Elements.Add(childLayout);
            }
        }
        
        private void AppendProducts(IEnumerable<NavigationElement> navigationElements, BevCategory category)
        {
            SubCategory subSection = new SubCategory {TitleLabel = GetButton(true)};            
            subSection.TitleLabel.Text = category.Title;
            _ownChildren.Add(subSection.TitleLabel);

            foreach (var navigationElement in navigationElements)
            {
                var childLayout = GetButton(false);
                childLayout.Text = navigationElement.Title;
                childLayout.Command = _showContentCommand;
                childLayout.CommandParameter = navigationElement;
                _ownChildren.Add(childLayout);
                subSection.Elements.Add(childLayout);
            }

            _sections.Add(subSection);
        }

        /// <summary>
        /// Every button created here is added to Children, which is what lets layout measure it and
        /// makes it visible.
        /// </summary>
        private BevSubCategoryButton GetButton(bool isCategory)
        {
            var childLayout = new BevSubCategoryButton(isCategory);
            Children.Add(childLayout);
            return childLayout;
        }

        /// <summary>
        /// Picks up both commands when a BirdsEyeViewModel is bound; any other context type leaves
        /// the previous commands in place.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is BirdsEyeViewModel context)
            {
                _showContentCommand = context.ShowContentCommand;
                _showCategoryContentCommand = context.ShowCategoryContentCommand;
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // Clear first because the whole divider set is redrawn from the list each time. Every
            // line spans the full canvas width with a 1-pixel stroke.
            e.Surface.Canvas.Clear();
            
            foreach (var border in this._borderPositionList)
            {
                e.Surface.Canvas.DrawLine(new SKPoint(e.Info.Rect.Left, border),
                    new SKPoint(e.Info.Rect.Right, border), Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke, 1f));
            }
        }
    }
}
