/*
 * Shows a title above a set of selectable tile buttons that wrap into rows and all share one
 * command. SetOptions rebuilds the buttons from (text, parameter) pairs using the Command value at
 * that moment, so Command must be set first. PreselectOptions then marks the buttons whose
 * CommandParameter is listed. OnGoodLayout places the title, flows the buttons left to right into
 * rows and, when laying out, widens buttons in tight rows to share the leftover space. No canvas
 * is created because IsDrawable is false.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;
using System.Collections.Generic;
using VelbeVik.Controls.BasicControls;
using SkiaSharp.Views.Forms;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
    public class ButtonPicker : TileButtonBase2
    {
        /// <summary>
        /// Holds the buttons created by the last SetOptions call, in option order; layout builds
        /// its rows from this order.
        /// </summary>
        private readonly IList<SelectableTileButton> _buttons;

        /// <summary>
        /// Every button is laid out at least this wide, even when it measures narrower.
        /// </summary>
        private readonly int _minimumButtonWidth = 2 * AppConstants.ButtonSize;

        public ButtonPicker()
        {
            TitleLabel.VerticalTextAlignment = TextAlignment.Center;
            TitleLabel.Ellipsis = EllipsisMode.MultiLineClip;
            TitleLabel.FontStyle = Utilities.FontStyleProvider.FSMyProfileSubTitle1;

            _buttons = new List<SelectableTileButton>();
        }

        protected override bool IsDrawable => false;

        /// <param name="options">List object is (Text, Command Parameter)</param>
        public void SetOptions(IEnumerable<Tuple<string, string>> options)
        {
            // Old buttons are detached from the view tree before the list is cleared, so repeated
            // calls replace the buttons rather than append to them.
            foreach (var button in _buttons)
            {
                Children.Remove(button);
            }
            _buttons.Clear();
            foreach (var option in options)
            {
                // Each button receives the Command value read now; reassigning the Command
                // property later does not change what existing buttons were given.
                var button = new SelectableTileButton(option, Command);
                Children.Add(button);
                _buttons.Add(button);
            }
        }

        public DelegateCommand Command { get; set; }

        public void PreselectOptions(IList<string> options)
        {
            foreach (var button in _buttons)
            {
                // options must not be null. Buttons whose parameter is not listed are deselected,
                // not left in their previous state.
                button.IsSelected = options.Contains(button.CommandParameter);
                button.Invalidate();
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // This starting value matters only when there are no buttons; after the first button
            // it holds the most recently measured button height.
            var tileHeight = 6.5 * AppConstants.StandardSpace;
            var rowSpacing = AppConstants.StandardSpace;

            var xPosition = 0d;
            var yPosition = 0d;

            // Position title
            var labelSize = TitleLabel.MeasureText(width - xPosition, double.PositiveInfinity);
            // The title is measured against the full width and laid out on every pass, whether or
            // not shouldLayout is set.
            TitleLabel.Layout(GetBounds(xPosition, yPosition, labelSize.Width, labelSize.Height));
            yPosition += labelSize.Height + 2 * AppConstants.StandardSpace;

            // get sizes and map to buttons
            var buttonsSizes = new Dictionary<SelectableTileButton, Rectangle>();
            var buttonToLayout = new Dictionary<int, List<SelectableTileButton>>();
            var rowNumber = 0;
            for (var i = 0; i < _buttons.Count; i++)
            {
                var button = _buttons[i];

                var buttonSize = button.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.WidthUpTo);
                var renderWidth = Math.Max(buttonSize.Width, _minimumButtonWidth);

                // The xPosition > 0 check keeps a button that is wider than the row on a row of
                // its own instead of wrapping before it. A new row starts below the previous
                // button's height plus the spacing.
                if (xPosition > 0 && xPosition + renderWidth > width)
                {
                    xPosition = 0;
                    yPosition += tileHeight + rowSpacing;
                    rowNumber++;
                }

                List<SelectableTileButton> row;
                if (buttonToLayout.ContainsKey(rowNumber))
                {
                    row = buttonToLayout[rowNumber];
                }
                else
                {
                    row = new List<SelectableTileButton>();
                    buttonToLayout.Add(rowNumber, row);
                }
                row.Add(button);

                // Row height follows the latest button, so a wrap uses the height of the last
                // button in the row just finished.
                tileHeight = buttonSize.Height;
                buttonsSizes.Add(button, GetBounds(xPosition, yPosition, renderWidth, tileHeight));
                xPosition += renderWidth + rowSpacing;
            }

            // Adds the last row's height. With no buttons, this adds 6.5 × StandardSpace below the
            // title gap.
            yPosition += tileHeight;
            if (shouldLayout)
            {
                // position them array by array
                for (var i = 0; i < buttonToLayout.Count; i++)
                {
                    var row = buttonToLayout[i];
                    // check if we have space for all buttons in the row
                    var known = 0d + row.Sum(b => buttonsSizes[b].Width) + rowSpacing * (row.Count - 1);
                    var space = width - known;
                    // && binds tighter than ||, so space is shared in two cases: when the row is a
                    // lone button that is not the dictionary's last entry, or when the leftover is
                    // at most 60% of the width. Example: width 300, buttons 80 and 90 wide,
                    // spacing 8. Then known = 178 and space = 122 ≤ 180, so each button grows by
                    // floor(122/2) = 61. The second button moves from 88 to 149 and the row ends
                    // at 300. A single 80-wide button in the last row has space 220 > 180, so it
                    // stays 80 wide.
                    var roomPerButton = row != buttonToLayout.Last().Value && row.Count == 1 || space <= width * 0.6 ? Math.Floor(space / row.Count) : 0;
                    if (AppConstants.IsRightToLeft)
                    {
                        // Walks the row backwards. The j-th button (counting from 1) is shifted
                        // left by j × roomPerButton and widened by the same amount.
                        for (var j = row.Count; j > 0; j--)
                        {
                            var button = row[j - 1];
                            var offset = -j * roomPerButton;
                            var size = buttonsSizes[button];
                            button.Layout(new Rectangle(offset + size.X, size.Y, size.Width + roomPerButton, size.Height));
                        }
                    }
                    else
                    {
                        for (var j = 0; j < row.Count; j++)
                        {
                            var button = row[j];
                            var offset = j * roomPerButton;
                            var size = buttonsSizes[button];
                            button.Layout(new Rectangle(offset + size.X, size.Y, size.Width + roomPerButton, size.Height));
                        }
                    }
                }
            }

            // only TitleLabel and buttons are present
            return new Size(width, yPosition);
        }
    }
}
