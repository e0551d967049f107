/*
 * A titled list section. Setting Items rebuilds one SingleLineButton per item in a single batch.
 * OnGoodLayout stacks the title and then the rows vertically and returns the total height.
 * Subclasses reuse ControlWidth and PerformedLayout to place extra controls and to decide when to
 * relayout.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using System.Collections.Generic;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class SingleLineListSection : ReusableTileButton
    {
        /// <summary>
        /// Tracks only the rows this class added, so cleanup leaves any other children alone.
        /// </summary>
        readonly IList<SingleLineButton> _lineButtons;

        IEnumerable<SingleLineItem> _items;

        public SingleLineListSection()
        {
            BackgroundColor = System.Drawing.Color.Transparent;

            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            TitleLabel.TextColor = Colors.BaseTextColor();

            _lineButtons = new List<SingleLineButton>();
        }

        /// <summary>
        /// The section itself does no drawing; its children draw themselves.
        /// </summary>
        protected override bool IsDrawable => false;

        public string Title
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }

        public IEnumerable<SingleLineItem> Items
        {
            get => _items;
            set
            {
                // Any assignment makes the section visible, even a null or empty list; subclasses
                // set IsVisible again afterwards.
                IsVisible = true;
                _items = value;
                CreateButtons();
            }
        }

        void CreateButtons()
        {
            BatchBegin();

            // Old rows go first, so assigning Items again does not duplicate them.
            CleanupList();
            if (_items != null)
            {
                foreach (var buttonItem in Items)
                {
                    var button = new SingleLineButton(buttonItem.LinkText)
                    {
                        Text = buttonItem.Title,
                        SubText = buttonItem.Subtitle,
                        Command = buttonItem.OpenCommand,
                        CommandParameter = buttonItem.CommandParameter,
                        Icon = buttonItem.Icon
                    };

                    Children.Add(button);
                    _lineButtons.Add(button);
                }
            }
            BatchCommit();
            ForceLayout();
        }

        void CleanupList()
        {
            foreach (var button in _lineButtons)
            {
                Children.Remove(button);
            }

            _lineButtons.Clear();
        }

        protected double ControlWidth { get; private set; }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Marks that a layout has run; subclasses call ForceLayout on rebinding only after
            // this.
            PerformedLayout = true;

            // For example, a width of 400 with no safe-area margins and a ContentMargin of 16
            // gives 368.
            ControlWidth = width - SafeArea.HorizontalMargins - AppConstants.ContentMargin * 2;

            var titleSize = TitleLabel.MeasureText(ControlWidth, height);
            // The title starts 2.5 standard spaces below the section's top.
            double yPos = AppConstants.StandardSpace * 2.5;
            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(new Point(AppConstants.ContentMargin + SafeArea.Left, yPos), titleSize));
            }
            yPos = yPos + titleSize.Height + AppConstants.StandardSpace * 2;

            var listCounts = _lineButtons.Count;
            for (int i = 0; i < listCounts; i++)
            {
                var currentButton = _lineButtons[i];
                // Rows are recreated on every Items change, so only the final row ever shows its
                // bottom line.
                if (i != (listCounts - 1)) // only the last cell keeps its bottom line
                {
                    currentButton.ShowBottomLine = false;
                }

                var currentButtonSize = currentButton.Measure(ControlWidth, height).Request;

                if (shouldLayout)
                {
                    currentButton.Layout(GetBounds(new Point(AppConstants.ContentMargin + SafeArea.Left, yPos), currentButtonSize));
                }

                yPos = yPos + currentButtonSize.Height;
            }

            // Bottom padding; an empty list still returns the title plus its spacing.
            yPos = yPos + AppConstants.StandardSpace * 2;

            return new Size(width, yPos);
        }

        protected bool PerformedLayout { get; set; }
    }
}
