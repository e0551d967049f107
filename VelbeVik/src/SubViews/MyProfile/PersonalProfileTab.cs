/*
 * Provides two layout containers for the profile page. ProductFamiliesSection shows a bold title
 * above a grid of labels whose column count follows the width. PersonalProfileTab arranges
 * LabelledEntry fields in one column on small screens and in side-by-side pairs otherwise. It
 * binds each entry's text both ways to a MyProfileViewModel property through reflection on a
 * property expression. Both classes measure and place their children in OnGoodLayout and return
 * the height they need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.MyProfile
{
    /// <summary>
    /// Renders the component responsible for rendering the layout for rendering the my profile page product families section.
    /// </summary>
    public class ProductFamiliesSection : TileButtonBase2
    {
        /// <summary>
        /// Fixed width of each family column; every label is measured and laid out at exactly this
        /// width.
        /// </summary>
        private const double SectionWidth = 200;

        private readonly IList<ExtendedLabel> _labels;

        /// <summary>
        /// Initializes an instance of <see cref="ProductFamiliesSection"/>.
        /// </summary>
        public ProductFamiliesSection()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandardBold;

            _labels = new List<ExtendedLabel>();
        }

        /// <summary>
        /// Sets the set of product families associated with the current agency.
        /// </summary>
        /// <param name="families"></param>
        public void SetProductFamilies(IEnumerable<string> families)
        {
            //Remove old labels.
            foreach (var label in _labels)
            {
                Children.Remove(label);
            }

            _labels.Clear();

            // Labels keep the order of the sequence, and the grid fills them row by row in that
            // order.
            foreach(var family in families)
            {
                var newLabel = CreateLabel(family);
                _labels.Add(newLabel);
                Children.Add(newLabel);
            }
        }

        private static ExtendedLabel CreateLabel(string family)
        {
            return new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = family
            };
        }

        protected override bool IsDrawable => false;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var currentY = 0.0;
            var padY = AppConstants.StandardSpace;

            //Layout Title.
            var titleSize = TitleLabel.MeasureText(width, double.PositiveInfinity);

            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(0, 0, titleSize.Width, titleSize.Height));
            }

            currentY += titleSize.Height + padY;

            //Calculate number of columns that fit within the requested width.
            var numberOfColumns = (int)(width / (SectionWidth + padY));
            // Each column needs SectionWidth plus padY. For a width of 650 and padY of 10 that
            // gives 650/210 = 3 columns. A width too small for one column still gets one.
            numberOfColumns = Math.Max(numberOfColumns, 1);

            // Spare width is spread over the gaps between columns. With 3 columns at width 650, 50
            // units remain, so each of the 2 gaps is 25. Columns then start at x 0, 225 and 450,
            // and the last one ends at 650. A single column gets no gap.
            var remainingWidth = width - numberOfColumns * SectionWidth;
            var availableColumnSpace = numberOfColumns == 1 ? 0 : remainingWidth / (numberOfColumns - 1);

            //Layout Each Column

            var maxRowHeight = 0.0;

            for (var i = 0; i < _labels.Count; i++)
            {
                var column = i % numberOfColumns;

                // A new row moves down by the tallest label of the previous row; for the first
                // label that height is still 0.
                if (column == 0)
                {
                    currentY += maxRowHeight;
                    maxRowHeight = 0;
                }

                var currentLabel = _labels[i];
                var labelSize = currentLabel.MeasureText(SectionWidth, double.PositiveInfinity);

                if (shouldLayout)
                {
                    currentLabel.Layout(GetBounds(column * (SectionWidth + availableColumnSpace),
                        currentY,
                        SectionWidth, labelSize.Height));
                }

                maxRowHeight = Math.Max(maxRowHeight, labelSize.Height);
            }
            
            // The height of the last row is added to currentY, so the returned height covers
            // every row, plus the margin.
            currentY += maxRowHeight;
            currentY += AppConstants.ContentMargin;

            return new Size(width, currentY);
        }
    }

    /// <summary>
    /// Provides a layout responsible for positioning the various profile elements in an adaptive manner for small and large screens.
    /// </summary>
    public class PersonalProfileTab : TileButtonBase2
    {
        /// <summary>
        /// Layout walks this list in order, so its order sets the order of the entries on screen.
        /// </summary>
        private IEnumerable<LabelledEntry> _entries;

        public PersonalProfileTab()
        {
            Children.Clear();

            _entries = new List<LabelledEntry>();
        }

        /// <summary>
        /// Enables editing of all entries contained within the card.
        /// </summary>
        public void EnableEditing()
        {
            foreach (var entry in _entries)
            {
                // Entries are created with editing off; this turns editing on for each entry
                // currently held.
                entry.EditingEnabled = true;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is MyProfileViewModel))
                return;

            // Binding a MyProfileViewModel starts a new, empty entry list; any other context keeps
            // the current list.
            _entries = new List<LabelledEntry>();
        }

        private LabelledEntry CreateEntry(string title, 
            bool required, 
            bool isPassword,
            Expression<Func<string>> backingPropertyExpression,
            Keyboard keyboard = null)
        {
            var entry = new LabelledEntry
            {
                Text = title.Localize(),
                IsRequired = required,
                FontStyle = FontStyleProvider.FSStandard,
                IsPassword = isPassword,
                EditingEnabled = false,
                Keyboard = keyboard ?? Keyboard.Default
            };

            //Get backing value and bind it.
            SetEntryText(entry, backingPropertyExpression);

            // Every text change is written back through UpdateBackingProperty to the property on
            // the current BindingContext, not to the object the expression captured.
            entry.TextChanged += (sender, args) => UpdateBackingProperty(backingPropertyExpression, args.NewTextValue);

            Children.Add(entry);

            return entry;
        }

        private static PropertyInfo GetPropertyInfo<T>(Expression<Func<T>> propertyExpression)
        {
            // Only a body that reads a property, such as () => model.Name, is accepted. Any other
            // body gives null, and then both the read and the write-back do nothing.
            if (propertyExpression.Body is MemberExpression member && member.Member is PropertyInfo propertyInfo)
                return propertyInfo;

            return null;
        }

        private void SetEntryText(LabelledEntry entry, Expression<Func<string>> propertyExpression)
        {
            var propertyData = GetPropertyInfo(propertyExpression);

            // The value is read by reflection from the current BindingContext. Nothing is read
            // before a MyProfileViewModel is bound, or when the property has no getter.
            if (BindingContext is MyProfileViewModel viewModel && propertyData != null && propertyData.CanRead)
            {
                entry.EntryText = (string) propertyData.GetValue(viewModel);
            }
        }

        private void UpdateBackingProperty(Expression<Func<string>> propertyExpression, string newValue)
        {
            var propertyData = GetPropertyInfo(propertyExpression);

            // The write is skipped when the context is not a MyProfileViewModel or the property
            // has no setter.
            if (BindingContext is MyProfileViewModel viewModel && propertyData != null && propertyData.CanWrite)
            {
                propertyData.SetValue(viewModel, newValue);
            }
        }

        protected override bool IsDrawable => false;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var maximumContentY = 0.0;

            // Small screens get one column at full width less a margin on each side; other screens
            // get two columns.
            if (AppConstants.IsSmallScreen)
            {
                var spacing = AppConstants.StandardSpace * 2;
                var margin = AppConstants.ContentMargin;

                maximumContentY = margin;
                var availableWidth = width - margin * 2;

                foreach (var currentEntry in _entries)
                {
                    maximumContentY = LayoutEntry(currentEntry, maximumContentY, availableWidth, margin, spacing,
                        shouldLayout);
                }

                maximumContentY += margin;
            }
            else
            {
                var spacing = AppConstants.StandardSpace * 2;
                var contentMargin = AppConstants.ContentMargin;

                // Each entry takes 60% of half the width and is centred in its half. For width
                // 1000, each half is 500, entries are 300 wide and sideMargin is 100. Left entries
                // then sit at x 100 and right entries at 100*3+300 = 600.
                var availableCardWidth = width / 2.0;
                var availableElementWidth = availableCardWidth * 0.6;
                var sideMargin = (availableCardWidth - availableElementWidth) / 2.0;

                maximumContentY = contentMargin;

                //Iterate over entries, grouping into pairs.
                LabelledEntry lastEntry = null;

                foreach (var currentEntry in _entries)
                {
                    // The first entry of each pair waits in lastEntry. The second entry triggers
                    // layout of both at the taller of their two heights.
                    if (lastEntry == null)
                    {
                        lastEntry = currentEntry;
                    }
                    else
                    {
                        var leftEntryHeight = MeasureEntryHeight(lastEntry, availableElementWidth);
                        var rightEntryHeight = MeasureEntryHeight(currentEntry, availableElementWidth);

                        var maxRowHeight = Math.Max(leftEntryHeight, rightEntryHeight);

                        if (shouldLayout)
                        {
                            LayoutEntryPair(lastEntry, currentEntry, maximumContentY, availableElementWidth,
                                maxRowHeight, sideMargin);
                        }

                        maximumContentY += maxRowHeight + spacing;

                        lastEntry = null;
                    }
                }

                // With an odd number of entries, the last one sits alone in the left column at its
                // own height.
                if (lastEntry != null)
                {
                    var leftEntryHeight = MeasureEntryHeight(lastEntry, availableElementWidth);

                    if (shouldLayout)
                    {
                        lastEntry.Layout(GetBounds(sideMargin, maximumContentY, availableElementWidth, leftEntryHeight));
                    }

                    maximumContentY += leftEntryHeight + spacing;
                }

                // The spacing added after the final row is replaced here by ContentMargin, and the
                // next line adds a second ContentMargin. The bottom edge therefore sits two
                // margins below the last row.
                maximumContentY += AppConstants.ContentMargin - spacing;

                maximumContentY += AppConstants.ContentMargin;
            }

            return new Size(width, maximumContentY);
        }

        private double LayoutEntry(LabelledEntry entry, double position, double width, double margin, double spacing, bool shouldLayout)
        {
            var entryHeight = MeasureEntryHeight(entry, width);

            if (shouldLayout)
            {
                entry.Layout(GetBounds(margin, position, width, entryHeight));
            }

            return position + entryHeight + spacing;
        }

        private void LayoutEntryPair(LabelledEntry leftEntry, LabelledEntry rightEntry, double position, double entryWidth, double entryHeight, double sideMargin)
        {
            leftEntry.Layout(GetBounds(sideMargin, position, entryWidth, entryHeight));
            // The right entry starts after the left side margin, the left entry and two inner
            // margins, which centres it in the right half.
            rightEntry.Layout(GetBounds(sideMargin * 3 + entryWidth, position, entryWidth, entryHeight));
        }

        private static double MeasureEntryHeight(LabelledEntry entry, double availableWidth)
        {
            // Measures against unlimited height, so the entry reports its full requested height
            // for the given width.
            return entry.Measure(availableWidth, double.PositiveInfinity).Request.Height;
        }
    }
}
