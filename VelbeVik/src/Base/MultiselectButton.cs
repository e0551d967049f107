/*
 * Icon button for multiselect lists that shows SelectedIcon instead of Icon while checked and
 * checking is enabled. In selection mode it draws a centred square outline and draws the icon only
 * for checked buttons. A tap runs Command, which passes the current IsChecked value to
 * CheckCommand; the button never flips its own check state, so any change comes back through the
 * IsChecked setter. Command's can-execute state follows IsCheckingEnabled.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace VelbeVik.Base
{
    /// <summary>
    /// Button with multiselect support and checkbox overlay when selection mode is active
    /// </summary>
    public class MultiselectButton : IconButton, ICheckButton
    {
        private ImageProxy _selectedIcon;
        private bool _isChecked;
        private bool _isCheckingEnabled;
        private bool _isSelectionModeEnabled;

        public MultiselectButton()
        {
            SelectedIcon = SvgImageProvider.SelectedMarkImageSource;
            // Command must be assigned before IsCheckingEnabled is set, because that setter calls
            // Command.ChangeCanExecute; the field starts false, so setting true here counts as a
            // change and raises it.
            Command = new DelegateCommand(CheckAction, () => IsCheckingEnabled);
            IsCheckingEnabled = true;
        }

        /// <summary>
        /// Command to be executed when check-state is to be toggled.
        /// Bind to LP-function with argument bindingContext.IsChecked
        /// </summary>
        public DelegateCommand CheckCommand { get; set; }

        /// <summary>
        /// Icon to be displayed when button is checked
        /// </summary>
        public ImageProxy SelectedIcon
        {
            get => _selectedIcon;
            set
            {
                _selectedIcon = value;
                Invalidate();
                MakeDirty();
            }
        }

        /// <summary>
        /// Toggles the state & the SelectedIcon when button is pressed.
        /// Are not toggled when IsCheckingEnabled==false.
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // While checking is disabled, assignments are dropped rather than queued, so a
                // value set in that state is lost even after checking is enabled again.
                if (!IsCheckingEnabled)
                    return;

                var oldIsChecked = _isChecked;
                _isChecked = value;
                if (oldIsChecked != _isChecked)
                {
                    Invalidate();
                    MakeDirty();
                }
            }
        }

        /// <summary>
        /// Toggles a checkmark overlay when activated.
        /// </summary>
        public bool IsSelectionModeEnabled
        {
            get => _isSelectionModeEnabled;
            set
            {
                // Only Invalidate is called because the measured size in OnGoodLayout depends on
                // the active icon, not on selection mode.
                if (value != _isSelectionModeEnabled)
                {
                    _isSelectionModeEnabled = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// If false button cannot be selected and execution of CheckAction() is disabled
        /// </summary>
        public bool IsCheckingEnabled
        {
            get => _isCheckingEnabled;
            set
            {
                var oldIsCheckingEnabled = _isCheckingEnabled;
                _isCheckingEnabled = value;
                if (oldIsCheckingEnabled != _isCheckingEnabled)
                    Command.ChangeCanExecute();
            }
        }

        private ImageProxy GetActiveIcon()
        {
            // A button that was checked and then had checking disabled falls back to Icon, though
            // _isChecked stays true.
            return IsChecked && IsCheckingEnabled ? SelectedIcon : Icon;
        }

        private void CheckAction()
        {
            // Sends the current state; the bound command decides the new value and writes it back
            // through IsChecked.
            CheckCommand?.Execute(IsChecked);
        }

        protected override Xamarin.Forms.Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var activeIcon = GetActiveIcon();
            var imageWidth = activeIcon.ImageSize.Width;
            var imageHeight = activeIcon.ImageSize.Height;

            // Ignores the offered width and height: the size is the icon plus four StandardSpace
            // units on each axis, e.g. a 24 px icon with StandardSpace 4 gives 40 × 40.
            return new Xamarin.Forms.Size(
                AppConstants.StandardSpace * 4 + imageWidth,
                AppConstants.StandardSpace * 4 + imageHeight
            );
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var activeIcon = GetActiveIcon();

            // The surface is cleared to transparent first so nothing from the previous icon or
            // outline remains.
            e.Surface.Canvas.Clear(SKColors.Empty);

            if (_isSelectionModeEnabled)
            {
                // The square has side ScaleDimension(23) and is shifted left and up by half of
                // that from the surface centre, so it is centred.
                e.Surface.Canvas.DrawRect(
                   e.Info.Rect.Width / 2f - EmptyTileButton.ScaleDimension(23 * 0.5),
                   e.Info.Rect.Height / 2f - EmptyTileButton.ScaleDimension(23 * 0.5),
                   EmptyTileButton.ScaleDimension(23),
                   EmptyTileButton.ScaleDimension(23),
                    new SKPaint
                    {
                        StrokeWidth = 1,
                        Style = SKPaintStyle.Stroke,
                        Color = Colors.SideListOverlayColor().ToSKColor(),
                    });
            }

            // Reduces to "not in selection mode, or checked": in selection mode an unchecked
            // button shows only the outline. The offline-availability flag is passed only when
            // unchecked.
            if (!_isSelectionModeEnabled || _isSelectionModeEnabled && IsChecked)
            {
                activeIcon?.DrawIcon(e.Surface.Canvas, IconEnabled, null,false, !IsChecked && IsAvailableOffline, IsUpdated);
            }
        }
    }
}
