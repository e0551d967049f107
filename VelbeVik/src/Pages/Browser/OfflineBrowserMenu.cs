/*
 * Builds a one-row menu bar for the offline document viewer: a close or back button at the left
 * edge, an optional forward button beside it, a title label after those, and the base menu's
 * Buttons aligned to the right. When bound to a MediaViewModel it listens for MenuActionsChanged
 * and rebuilds the right-hand buttons on the main thread before forcing a new layout. Changes to
 * the title, the icon or the forward button each trigger their own relayout. Every measure pass
 * reports a height of exactly one ButtonSize.
 */
using System;
using System.Linq;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Pages.Browser
{
    public class OfflineBrowserMenu : ContextMenu
    {
        /// <summary>
        /// Title text; its width is whatever remains between the left and right button groups.
        /// </summary>
        private readonly ExtendedLabel _titleLabel;
        private readonly IconButton _closeButton;
        /// <summary>
        /// Not readonly because SetForwardArrowButton replaces it or sets it to null; null means no
        /// forward slot is laid out.
        /// </summary>
        private IconButton _forwardButton;

        public OfflineBrowserMenu()
        {
            _titleLabel = new ExtendedLabel
            {
                Text = string.Empty,
                TextColor = Colors.BaseTextColor(),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Ellipsis = EllipsisMode.MultiLineEllipsis,
                FontStyle = FontStyleProvider.FSStandard
            };
            Children.Add(_titleLabel);

            _closeButton = new IconButton
            {
                Icon = SvgImageProvider.CloseButtonIconSource,
                BackgroundColor = Colors.TopBarsBackgroundColor(),
                IsEnabled = true
            };
            Children.Add(_closeButton);
        }

        public string Title
        {
            get { return _titleLabel.Text; }
            set
            {
                // Skipping equal values avoids a dirty mark and a forced relayout when the same
                // title is assigned again.
                if (value != _titleLabel.Text)
                {
                    _titleLabel.Text = value;
                    MakeDirty();

                    ForceLayout();
                    InvalidateLayout();
                }
            }
        }

        public void SetBackArrowIcon(bool setbackArrowIcon)
        {
            if(_closeButton != null)
            {
                // true shows the back image and false restores the close icon set in the
                // constructor; the command is left unchanged.
                _closeButton.Icon = setbackArrowIcon ? SvgImageProvider.BackImage : SvgImageProvider.CloseButtonIconSource;
                _closeButton.Invalidate();
            }
        }

        public void SetForwardArrowButton(bool setForwardArrowButton, DelegateCommand command)
        {
            // Any previous forward button is removed first so repeated calls never leave two of
            // them in Children.
            if (_forwardButton != null && Children.Contains(_forwardButton))
            {
                Children.Remove(_forwardButton);
                _forwardButton = null;
            }
            if (setForwardArrowButton)
            {
                _forwardButton = new IconButton
                {
                    Icon = SvgImageProvider.ForwardButtonIconSource,
                    BackgroundColor = Colors.GraySnow,
                    IsEnabled = true,
                    Command = command
                };
                Children.Add(_forwardButton);
            }
            // Lays out again at the current size so the title shifts by one ButtonSize to make
            // room for, or take back, the forward slot.
            OnGoodLayout(Width, Height, true, MeasureConstraint.WidthAndHeightUpTo);
        }

        /// <summary>
        /// Write-only; the close button keeps whatever command was last assigned.
        /// </summary>
        public DelegateCommand CloseCommand
        {
            set
            {
                _closeButton.Command = value;
            }
        }

        protected override void OnBindingContextChanged()
        {
            var mediaViewModel = BindingContext as MediaViewModel;
            if (mediaViewModel == null)
            {
                return;
            }

            mediaViewModel.MenuActionsChanged += ContextOnMenuActionsChanged;
        }

        /// <summary>
        /// The handler reads BindingContext again instead of using sender, and posts the rebuild
        /// and relayout to the UI thread whichever thread raises the event.
        /// </summary>
        private void ContextOnMenuActionsChanged(object sender, EventArgs eventArgs)
        {
            var context = BindingContext as MediaViewModel;
            if (context == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() => {
                SelectButtons(context.MenuActions);
                MakeDirty();
                ForceLayout();
            });

        }
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (shouldLayout)
            {
                // Worked example: width 400, no safe-area insets, ButtonSize 44 and three Buttons
                // give startRight 268, so they sit at 268, 312 and 356; close sits at 0 and
                // forward, if any, at 44.
                var x = SafeArea.Left;
                var w = width - SafeArea.Right - x;

                var startRight = w - Buttons.Count * AppConstants.ButtonSize;
                double buttonStack = 0;

                foreach (var item in Buttons)
                {
                    item.Layout(GetBounds(startRight, 0, AppConstants.ButtonSize, AppConstants.ButtonSize));
                    startRight += AppConstants.ButtonSize;
                    buttonStack += AppConstants.ButtonSize;
                }

                var startLeft = x;
                _closeButton.Layout(GetBounds(startLeft, 0, AppConstants.ButtonSize, AppConstants.ButtonSize));
                startLeft += AppConstants.ButtonSize;

                if (_forwardButton != null)
                {
                    _forwardButton.Layout(GetBounds(startLeft, 0, AppConstants.ButtonSize, AppConstants.ButtonSize));
                    startLeft += AppConstants.ButtonSize;
                }

                // With the numbers above and a forward button, left1 is 400 - 132 - 88 = 180, and
                // the label may use 180 minus a StandardSpace on each side.
                var left1 = w - buttonStack - startLeft;
                var adjustableLableSize = left1 - 2 * AppConstants.StandardSpace;
                var textSize = _titleLabel.MeasureText(adjustableLableSize, AppConstants.ButtonSize - AppConstants.StandardSpace);

                // Outside iOS the label height is fixed at ButtonSize - StandardSpace, so it is
                // centred with StandardSpace / 2 above and below; on iOS the measured height is
                // used.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    textSize.Height = AppConstants.ButtonSize - AppConstants.StandardSpace;
                }
                _titleLabel.Layout(GetBounds(startLeft + AppConstants.StandardSpace, (AppConstants.ButtonSize - textSize.Height) / 2, textSize.Width, textSize.Height));
            }

            // When shouldLayout is false nothing is positioned and only this size is returned.
            return new Size(width, AppConstants.ButtonSize);
        }
    }
}
