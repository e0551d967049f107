/*
 * Lays out top-bar icon buttons in a single row and can disable them all at once while remembering
 * which were enabled, so that re-enabling restores them. TrayTopBarItem adds tray content and open
 * and close commands, and its HasOpenTray follows tray status events rather than the calls that
 * trigger them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using static VelbeVik.Pages.MainWindowFrameInterior;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.TopBar.TopBarDynamicItem
{
    public class TopBarItemsContainer : EmptyTileButton
    {
        private readonly List<TopBarItem> _items = new List<TopBarItem>();
        private readonly List<TopBarItem> _individualEnabledList = new List<TopBarItem>();
        private bool _isEnabled;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                var prev = _isEnabled;
                _isEnabled = value;
                // ChangeEnabled runs only when the value actually changes, so repeating a value
                // does not overwrite the remembered list.
                if (prev != _isEnabled)
                {
                    ChangeEnabled(_isEnabled);
                }
            }
        }

        public void AddItem(TopBarItem item)
        {
            // Null items, repeats and items hidden at the time of adding are ignored.
            if (item == null || _items.Contains(item) || !item.IsVisible) return;

            _items.Add(item);
            Children.Add(item.IconButton);
        }

        public void Clear()
        {
            Children.Clear();
            _items.Clear();
        }

        public Size RefreshAndGetSize()
        {
            MakeDirty();
            return OnGoodLayout(Width, Height, true, MeasureConstraint.None);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            int x = 0;

            // Visible items sit side by side in ButtonSize squares, so 3 visible items with a
            // ButtonSize of 44 give a 132 by 44 row; hidden ones take no slot.
            foreach (TopBarItem item in _items.Where(i => i.IsVisible))
            {
                item.IconButton.Layout(GetBounds(x, 0, AppConstants.ButtonSize, AppConstants.ButtonSize));
                x += AppConstants.ButtonSize;
            }

            return new Size(x, AppConstants.ButtonSize);
        }

        private void ChangeEnabled(bool isEnabled)
        {
            // Disabling records each item that is enabled and then turns it off; enabling turns on
            // only the recorded items and sets every other item disabled.
            if (!isEnabled)
            {
                _individualEnabledList.Clear();
            }

            foreach (TopBarItem item in _items)
            {
                if (isEnabled)
                {
                    item.IsEnabled = _individualEnabledList.Contains(item);
                }
                else if (item.IsEnabled)
                {
                    _individualEnabledList.Add(item);
                    item.IsEnabled = false;
                }
            }
        }
    }

    public class TrayTopBarItem : TopBarItem
    {
        public TrayTopBarItem(IconButton iconButton, TileButtonBase2 trayContent)
            : base(iconButton)
        {
            TrayContent = trayContent ?? throw new ArgumentNullException(nameof(trayContent));
        }

        public TileButtonBase2 TrayContent { get; }

        public bool HasOpenTray { get; private set; }

        /// <summary>
        /// Setters only: the commands are supplied from outside, and a missing command makes
        /// OpenTray or CloseTray do nothing.
        /// </summary>
        public DelegateCommand<TrayTopBarItem> OpenTrayCommand { private get; set; }
        public DelegateCommand<TrayTopBarItem> CloseTrayCommand { private get; set; }

        public void OpenTray()
        {
            // Skipped when the tray is already recorded as open.
            if (!HasOpenTray)
            {
                OpenTrayCommand?.Execute(this);
            }
        }

        public void CloseTray()
        {
            if (HasOpenTray)
            {
                CloseTrayCommand?.Execute(this);
            }
        }

        public void OnTrayStatusChanged(object sender, TrayStatusChangedEventArg e)
        {
            // Status events for other items are ignored.
            if (e.Item == this)
            {
                HasOpenTray = e.IsTrayOpen;
            }
        }
    }
}
