/*
 * Lays out three wireframe tile buttons, for adding a sub folder, switching to presentation mode
 * and pasting, either side by side or stacked. Commands reach the tiles through write-only
 * properties. OnGoodLayout measures all three tiles, gives each the largest width and height so
 * they match, and returns the height the chosen arrangement needs.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using System;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioBottomButton : TileButtonBase2
    {
        private readonly TileButton2 _addNewSubFolderButton;
        private readonly TileButton2 _switchToPresentationModeButton;
        private readonly TileButton2 _pasteButton;

        public PortfolioBottomButton()
        {
            _addNewSubFolderButton = new TileButton2
            {
                TranslationKey = "Portfolio_AddFolder",                    
                Kind = TileButton2.TileButtonStyle.WireFrame,
                Icon = SvgImageProvider.NewPortfolioImageBlack,
            };

            // No icon is set on this tile, unlike the other two.
            _switchToPresentationModeButton = new TileButton2
            {
                TranslationKey = "SwitchTo_PresentationMode",
                Kind = TileButton2.TileButtonStyle.WireFrame,
            };

            _pasteButton = new TileButton2
            {
                TranslationKey = "Portfolio_Paste",
                Icon = SvgImageProvider.PasteIcon,
                Kind = TileButton2.TileButtonStyle.WireFrame,
            };

            Children.Add(_addNewSubFolderButton);
            Children.Add(_switchToPresentationModeButton);
            Children.Add(_pasteButton);
        }

        protected override bool IsDrawable => false;
  
        /// <summary>
        /// Write-only: the command is passed straight to the tile and cannot be read back here.
        /// </summary>
        public DelegateCommand AddSubFolderCommand
        {
            set
            {
                _addNewSubFolderButton.Command = value;
            }
        }

        public DelegateCommand SwitchToPresentationModeCommand
        {
            set
            {
                _switchToPresentationModeButton.Command = value;
            }
        }

        public DelegateCommand PasteCommand
        {
            set
            {
                _pasteButton.Command = value;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double padding = AppConstants.StandardSpace;
            double currentY = padding;
            // Each tile is measured at the full width with unbounded height, constrained by width
            // only.
            var switchToPresentationModeSize = _switchToPresentationModeButton.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
            var addNewSubFolderSize = _addNewSubFolderButton.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
            var pasteButtonSize = _pasteButton.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);

            // All three tiles are laid out at these maximums, so they share one size.
            var maxButtonWidth = Math.Max(switchToPresentationModeSize.Width, Math.Max(pasteButtonSize.Width, addNewSubFolderSize.Width));
            var maxButtonHeight = Math.Max(addNewSubFolderSize.Height, Math.Max(pasteButtonSize.Height, switchToPresentationModeSize.Height));

            // The row test below needs three maximum widths plus three paddings to fit. Width 900,
            // widest tile 200 and padding 16 give 648, which fits, so the tiles go in one row.
            var numberOfButtons = 3;

            //X axis
            if (numberOfButtons * maxButtonWidth + numberOfButtons * padding <= width)
            {
                //Button are side by side on 1 line
                var currentX = (width / numberOfButtons - maxButtonWidth)/numberOfButtons;                
                // Each tile starts a third of the width after the previous one, offset by a third
                // of the spare room in a third: (900/3 - 200)/3 ≈ 33.3, then 333.3 and 633.3.
                _addNewSubFolderButton.Layout(new Rectangle(currentX, currentY, maxButtonWidth, maxButtonHeight));
                
                currentX += (width / numberOfButtons);
                _switchToPresentationModeButton.Layout(new Rectangle(currentX, currentY, maxButtonWidth, maxButtonHeight));

                currentX += (width / numberOfButtons);
                _pasteButton.Layout(new Rectangle(currentX, currentY, maxButtonWidth, maxButtonHeight));

                // A row takes padding, tile height and padding: with tile height 50 and padding 16
                // that is 82.
                currentY += maxButtonHeight;
            }
            else
            {
                //Button are on 3 different line
                var currentX = (width - maxButtonWidth) / 2;
                // Stacked tiles are centred: width 400 and tile width 200 give x 100.
                _addNewSubFolderButton.Layout(new Rectangle(currentX, currentY, maxButtonWidth, maxButtonHeight));
                currentY += maxButtonHeight + padding;

                _switchToPresentationModeButton.Layout(new Rectangle(currentX, currentY, maxButtonWidth, maxButtonHeight));
                currentY += maxButtonHeight + padding;
                _pasteButton.Layout(new Rectangle(currentX, currentY, maxButtonWidth, maxButtonHeight));

                // Three stacked tiles need three heights and four paddings: height 50 and padding
                // 16 give 214.
                currentY += maxButtonHeight;
            }

            currentY += padding;
            // The returned width is the full width given; only the height depends on the
            // arrangement.
            return new Size(width, currentY);
        }
    }    
}
