/*
 * Lays out a top bar row for selection mode: a back button at the left, a localized count of
 * selected items after it, and a context menu pinned to the right edge. Callers fill the menu
 * through SelectActions and ContextMenuViewModel, and wire the back button through GoBackCommand.
 * Setting SelectedCount rewrites the label, and OnGoodLayout measures that text to decide whether
 * the label still fits.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Controls.TopBar
{
    public class TopBarContextMenuContainer : TileButton2
    {
        private readonly ContextMenu _contextMenu;
        private readonly ExtendedLabel _selectedCountLabel;
        private readonly IconButton _backButton;

        private int _selectedCount;

        public TopBarContextMenuContainer()
        {
            _backButton = new IconButton
            {
                Icon = SvgImageProvider.BackButtonIconSource,
                BackgroundColor = Color.Transparent,
                AutomationId = "TopBar_BackButton"
            };
            Children.Add(_backButton);

            _selectedCountLabel = new ExtendedLabel
            {
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                FontStyle = FontStyleProvider.FSIcon,
                Text = DefaultSelectedLabelText
            };
            Children.Add(_selectedCountLabel);

            _contextMenu = new ContextMenu { BackgroundColor = Color.Transparent };
            Children.Add(_contextMenu);
        }

        /// <summary>
        /// Plural-aware text for the current count; read at construction, when the count is still
        /// zero, and again on every SelectedCount set.
        /// </summary>
        private string DefaultSelectedLabelText => VelbeVik.Services.Language.LanguageExtensions.LocalizePlural("TopBarContextMenu_SelectedCount", _selectedCount);

        public void SelectActions(IEnumerable<MenuAction> actions)
        {
            _contextMenu.SelectButtons(actions);
        }

        public int SelectedCount
        {
            get => _selectedCount;
            set
            {
                _selectedCount = value;
                _selectedCountLabel.Text = DefaultSelectedLabelText;
                MakeDirty();
                Invalidate();
            }
        }

        public IContextMenuViewModel ContextMenuViewModel
        {
            get => _contextMenu.BindingContext as IContextMenuViewModel;
            set => _contextMenu.BindingContext = value;
        }

        public DelegateCommand GoBackCommand
        {
            set => _backButton.Command = value;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double xPos = 0;
            _backButton.Layout(GetBounds(xPos, 0, AppConstants.ButtonSize, AppConstants.ButtonSize));
            xPos += AppConstants.ButtonSize + AppConstants.StandardSpace;

            // The menu is measured first; its width fixes its position and the room left for the
            // label.
            var contextMenuSize = _contextMenu.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
            // Label and menu are centered vertically in this row height, while the back button
            // stays at the top.
            var maxHeight = Math.Max(AppConstants.ButtonSize, contextMenuSize.Height);

            var selectedCountLabelSize = _selectedCountLabel.MeasureText(width, double.PositiveInfinity);

            var selectedCountLabelXPos = xPos;
            var selectedCountLabelYPos = (maxHeight - selectedCountLabelSize.Height) / 2;

            xPos += selectedCountLabelSize.Width + AppConstants.StandardSpace;
            var availableSpaceForSelectedLabel = width - contextMenuSize.Width;
            // The label shows only if its right end plus one standard space stays left of the
            // menu. Example: width 360, menu 160 wide, ButtonSize 44, StandardSpace 8, label 120
            // wide gives xPos 180, which is at most 200, so it is shown; a 150-wide label gives
            // 210 and is collapsed to empty bounds.
            if (availableSpaceForSelectedLabel >= xPos)
            {
                _selectedCountLabel.Layout(GetBounds(selectedCountLabelXPos, selectedCountLabelYPos, selectedCountLabelSize.Width, selectedCountLabelSize.Height));
            }
            else
            {
                _selectedCountLabel.Layout(GetBounds(0, 0, 0, 0));
            }

            var availableSpaceForMenu = width - contextMenuSize.Width;
            var contextMenuYPos = (maxHeight - contextMenuSize.Height) / 2;
            // x is width minus the measured menu width, so the menu hugs the right edge.
            _contextMenu.Layout(GetBounds(availableSpaceForMenu, contextMenuYPos, contextMenuSize.Width, contextMenuSize.Height));

            return new Size(width, maxHeight);
        }
    }
}
