/*
 * Shows a titled, numbered list of text entries spread over as many columns as the width allows.
 * Setting Items rebuilds one ProductBenefitItem per string. Layout measures every item at the
 * column width, then FindSplit tries each way of cutting the ordered list into contiguous columns
 * and keeps the one whose tallest column is shortest. With no items the section hides itself and
 * takes no space.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.SubSections
{
    public class ProductBenefitsSection : ReusableTileButton
    {
        private List<string> _items;
        /// <summary>
        /// Item controls currently in Children, in list order; kept separately so the setter can
        /// remove exactly these and layout can index them.
        /// </summary>
        private readonly Collection<ProductBenefitItem> _benefitItems = new Collection<ProductBenefitItem>();

        public ProductBenefitsSection(bool isFeature)
        {
            AutomationId = "FeaturesSection";

            BackgroundColor = isFeature ? Colors.BenefitsBackgroundColor() : Colors.BackgroundColor();
            TitleLabel.TextColor = Colors.BaseTextColor();
            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            TitleLabel.Bold = true;
        }

        public bool HasMargins { get; set; } = true;

        public List<string> Items
        {
            get => _items;
            set
            {
                // Earlier item controls are removed before new ones are created, so each
                // assignment replaces the list.
                foreach (ProductBenefitItem child in _benefitItems)
                {
                    Children.Remove(child);
                }

                _benefitItems.Clear();

                _items = value;

                if (_items != null)
                {
                    for (int i = 0; i < _items.Count; i++)
                    {
                        var button = new ProductBenefitItem
                        {
                            Title = _items[i],
                            Number = Convert.ToString(i + 1)
                        };

                        _benefitItems.Add(button);
                        Children.Add(button);
                    }

                    // A null list leaves visibility unchanged, while an empty one hides the
                    // section.
                    IsVisible = _items.Any();
                }
            }
        }

        public string Title
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (_benefitItems.Count > 0)
            {
                IsVisible = true;

                double margin = 0.75 * AppConstants.ContentMargin;

                double y = HasMargins ? margin : 0;
                var titleMeasure = TitleLabel.MeasureText(width - SafeArea.HorizontalMargins - 2 * AppConstants.ContentMargin);
                TitleLabel.Layout(GetBounds(AppConstants.ContentMargin + SafeArea.Left, y, titleMeasure.Width, titleMeasure.Height));

                y += titleMeasure.Height;
                y += margin;

                // One column per 450 units of usable width, rounded to the nearest whole number by
                // Convert.ToInt32 and at least 1: width 1000 gives 2.22, so 2 columns, and 700
                // gives 1.56, also 2.
                int columns = Math.Max(Convert.ToInt32((width - SafeArea.HorizontalMargins)/ 450), 1);

                // Columns share the width left after both content margins and a 10-unit gap
                // between neighbours; with width 1000, margin 20, no safe area and 2 columns that
                // is (1000 - 40 - 10) / 2 = 475.
                double itemWidth = Math.Truncate((width - SafeArea.HorizontalMargins - AppConstants.ContentMargin * 2 - 10 * (columns - 1)) / columns);

                double[] heights = new double[_benefitItems.Count];

                var i = 0;
                foreach (ProductBenefitItem bi in _benefitItems)
                {
                    var measure = bi.GoodMeasure(itemWidth, double.PositiveInfinity, MeasureConstraint.Width);
                    heights[i] = measure.Height;
                    i++;
                }

                int[] newColumnAfter = FindSplit(heights, columns);
                double totalY = 0;
                double itemX = AppConstants.ContentMargin + SafeArea.Left;
                double biggestHeight = 0;

                int columnIndex = 0;

                for (var j = 0; j < _benefitItems.Count; j++)
                {
                    _benefitItems[j].Layout(GetBounds(itemX, y + totalY, itemWidth, heights[j]));
                    totalY += heights[j];

                    // When the running item count reaches the next split point, the column's
                    // height is recorded and placement moves one column width plus gap to the
                    // right.
                    if (columnIndex < newColumnAfter.Length && j + 1 == newColumnAfter[columnIndex])
                    {
                        columnIndex++;

                        if (totalY > biggestHeight)
                        {
                            biggestHeight = totalY;
                        }

                        totalY = 0;

                        itemX += itemWidth + 10;
                    }
                }

                if (totalY > biggestHeight)
                {
                    biggestHeight = totalY;
                }

                y += biggestHeight;
                y += HasMargins ? margin : 0;

                return new Size(width, Math.Truncate(y));
            }

            IsVisible = false;

            return Size.Zero;
        }

        /// <summary>
        /// Cuts the array into consecutive chunks of the given size; the float division lets a
        /// final short chunk through, so five elements in chunks of 2 give groups of 2, 2 and 1.
        /// </summary>
        public IEnumerable<IEnumerable<T>> Split<T>(T[] array, int size)
        {
            for (int i = 0; i < (float)array.Length / size; i++)
            {
                yield return array.Skip(i * size).Take(size);
            }
        }

        // Returns the item positions after which a new column starts.
        private int[] FindSplit(double[] sizes, int columnsCount)
        {
            var splitPoints = new Collection<int>();
            var stack = new Stack<int>();
            // CollectSplitPoints lists every rising split combination, flattened into one collection; reversing
            // it and cutting it into groups of columnsCount - 1 turns it back into candidate
            // splits.
            CollectSplitPoints(1, sizes, 0, columnsCount - 1, stack, splitPoints);

            int[] bestSplit = null;
            double[] columnHeights = new double[columnsCount];

            if (columnsCount > 1 && splitPoints.Count > 0)
            {
                // For 2 columns and heights 40, 30, 50 the candidates are 3, 2 and 1: splitting
                // after 3 gives a tallest column of 120, after 2 gives 70 and 50, and after 1
                // gives 40 and 80, which is ruled out because 80 exceeds 1.5 × 40, so [2] wins.
                IEnumerable<IEnumerable<int>> candidates = Split(splitPoints.Reverse().ToArray(), columnsCount - 1);
                double bestHeight = double.MaxValue;

                foreach (IEnumerable<int> candidate in candidates)
                {
                    int[] split = candidate.ToArray();
                    double tallest = 0;
                    double currentHeight = 0;
                    int splitIndex = 0;
                    int column = 0;

                    for (int i = 0; i < sizes.Length; i++)
                    {
                        currentHeight += sizes[i];

                        if (splitIndex < columnsCount - 1 && i + 1 == split[splitIndex] || i == sizes.Length - 1)
                        {
                            columnHeights[column] = currentHeight;
                            column++;

                            if (currentHeight > tallest)
                            {
                                tallest = currentHeight;
                            }

                            currentHeight = 0;
                            splitIndex++;
                        }
                    }

                    // Only the first three columns are compared here; a later column may exceed
                    // 1.5 times its neighbour without the candidate being ruled out.
                    if (columnsCount > 1 && columnHeights[1] > columnHeights[0] * 1.5)
                    {
                        tallest = double.MaxValue;
                    }

                    if (columnsCount > 2 && columnHeights[2] > columnHeights[1] * 1.5)
                    {
                        tallest = double.MaxValue;
                    }

                    // Because the test is <=, ties go to the candidate checked later, and when
                    // every candidate is ruled out the last one is still kept, so the result is
                    // not null.
                    if (tallest <= bestHeight)
                    {
                        bestHeight = tallest;
                        bestSplit = split;
                    }
                }

                return bestSplit;
            }

            return new[] { sizes.Length };
        }

        /// <summary>
        /// Picks rising indexes from currentSplitIndex up to the item count, one per recursion
        /// level, and appends the whole choice at the last level. The stack enumerates top first,
        /// so 3 items and 3 columns append 2,1 then 3,1 then 3,2.
        /// </summary>
        private static void CollectSplitPoints(int currentSplitIndex, IReadOnlyCollection<double> sizes, int currentColumn, int maxColumns, Stack<int> recurenceStack, Collection<int> result)
        {
            for (int index = currentSplitIndex; index <= sizes.Count; index++)
            {
                recurenceStack.Push(index);

                if (currentColumn < maxColumns - 1)
                {
                    CollectSplitPoints(index + 1, sizes, currentColumn + 1, maxColumns, recurenceStack, result);
                }
                else
                {
                    foreach (int value in recurenceStack)
                    {
                        result.Add(value);
                    }
                }

                recurenceStack.Pop();
            }
        }
    }
}
