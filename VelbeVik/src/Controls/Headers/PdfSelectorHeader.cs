/*
 * Shows the top bar of a PDF page selector: a document title laid over a progress bar on the left,
 * and select-all, unselect-all and save icon buttons on the right. The constructor adds the
 * children in that order and marks the control dirty. Binding to a PdfPageSelectorViewModel
 * connects the buttons to its commands and binds the title to DocumentName. Setting Progress
 * pushes the value through UpdateProgress into the bar, whose animation can be stopped and resumed
 * from outside.
 */
using System;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.PdfEditor;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.Headers
{
    public class PdfSelectorHeader : EmptyTileButton
    {
        public PdfSelectorHeader()
        {
            BackgroundColor = Colors.PdfPageSelectorTopBarColor();
            AddControls();
            MakeDirty();
        }


        /// <summary>
        /// The row runs left to right: the title and progress area takes width minus three button
        /// widths, then come three ButtonSize squares. With width 400 and ButtonSize 48 the area is
        /// 256 wide and the buttons start at 256, 304 and 352. The size returned is always width by
        /// ButtonSize.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var position = 0;

            // The width is cast to int, so a fraction is dropped before the button widths are
            // subtracted.
            var maximumWidth = (int)width - (3 * AppConstants.ButtonSize);

            if (shouldLayout)
            {
                // The title is measured against the full width but only its height is used, to
                // center it: height 48 and text height 20 give a top margin of 14.
                var titleHeight = _titleLabel.MeasureText(width, double.PositiveInfinity).Height;

                var titleTopMargin = (height - titleHeight) / 2;
                _titleLabel.Layout(GetBounds(position + AppConstants.StandardSpace, titleTopMargin, maximumWidth - 2 * AppConstants.StandardSpace, AppConstants.ButtonSize));
                // The progress bar covers the same area as the title, and the title comes after it
                // in Children.
                _progressBar.Layout(GetBounds(position, 0, maximumWidth, AppConstants.ButtonSize));
            }

            position += maximumWidth;

            if (shouldLayout)
            {
                _selectAllButton.Layout(GetBounds(position, 0, AppConstants.ButtonSize, AppConstants.ButtonSize));
            }

            position += AppConstants.ButtonSize;

            if (shouldLayout)
            {
                _unselectAllButton.Layout(GetBounds(position, 0, AppConstants.ButtonSize, AppConstants.ButtonSize));
            }

            position += AppConstants.ButtonSize;

            if (shouldLayout)
            {
                _saveButton.Layout(GetBounds(position, 0, AppConstants.ButtonSize, AppConstants.ButtonSize));
            }

            return new Size(width, AppConstants.ButtonSize);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // On compact screens the bar is asked to be 4 units shorter than a button.
            if (_progressBar != null)
                _progressBar.HeightRequest = AppConstants.IsCompact ? AppConstants.ButtonSize - 4 : AppConstants.ButtonSize;
        }

        private void AddControls()
        {
            // The order of these calls sets the order of Children, with the progress bar first and
            // the title second.
            AddProgressBar();
            AddTitle();
            AddSelectAllButton();
            AddUnselectAllButton();
            AddSaveButton();
        }

        private void AddProgressBar()
        {
            _progressBar = new PdfHeaderProgressBar();
            _progressBar.BackgroundColor = Colors.PdfPageSelectorTopBarColor();
            _progressBar.UnknownColor = Colors.GrayWhisper.ToSKColor();
            _progressBar.MainColor = Colors.GrayWhisper.ToSKColor();
            _progressBar.IsActive = true;
            Children.Add(_progressBar);
        }

        /// <summary>
        /// StopAnimation and ResumeAnimation only forward to the progress bar's CancelAnimation and
        /// InitAnimation.
        /// </summary>
        public void StopAnimation()
        {
           _progressBar.CancelAnimation();
        }

        public void ResumeAnimation()
        {
           _progressBar.InitAnimation();
        }

        private void AddTitle()
        {
            _titleLabel = new ExtendedLabel
            {
                TextColor = Colors.BaseTextColor(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontStyle = Utilities.FontStyleProvider.FSStandard
            };

            Children.Add(_titleLabel);
        }

        private void AddSelectAllButton()
        {
            _selectAllButton = new IconButton
            {
                Icon = SvgImageProvider.SelectAllButtonIconSource,
                BackgroundColor = Color.Transparent,
            };
            Children.Add(_selectAllButton);
        }

        private void AddUnselectAllButton()
        {
            _unselectAllButton = new IconButton
            {
                Icon = SvgImageProvider.UnselectAllButtonIconSource,
                BackgroundColor = Color.Transparent,
            };
            Children.Add(_unselectAllButton);
        }

        private void AddSaveButton()
        {
            _saveButton = new IconButton
            {
                Icon = SvgImageProvider.SaveButtonIconSource,
                BackgroundColor = Color.Transparent,
            };
            Children.Add(_saveButton);
        }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext is PdfPageSelectorViewModel ctx)
            {
                _selectAllButton.Command = ctx.SelectAllCommand;
                _unselectAllButton.Command = ctx.UnselectAllCommand;
                _saveButton.Command = ctx.SaveCommand;

                // The old text binding is removed before the new one is set, and the label's
                // context is pinned to ctx explicitly.
                _titleLabel.RemoveBinding(Label.TextProperty);
                _titleLabel.SetBinding(Label.TextProperty, nameof(PdfPageSelectorViewModel.DocumentName));
                _titleLabel.BindingContext = ctx;
            }
        }

        /// <summary>
        /// Maps Progress onto the bar. At 1 or above the bar is reset to 0 and disabled, with the
        /// unknown state cleared. Below 1 the bar is marked unknown and gets the value, with
        /// negatives clamped, so -0.2 becomes 0 and 0.4 stays 0.4. An ArgumentException raised
        /// while updating is caught, so it never leaves the Progress setter.
        /// </summary>
        public void UpdateProgress()
        {
            try
            {
                if (_progressBar == null)
                {
                    return;
                }

                if (Progress >= 1.0f)
                {
                    _progressBar.Progress = 0.0f;
                    _progressBar.IsEnabled = false;
                    _progressBar.IsUnknown = false;
                }
                else
                {
                    _progressBar.IsUnknown = true;

                    var tempProgress = Progress;
                    if (tempProgress < 0.0f)
                    {
                        tempProgress = 0.0f;
                    }

                    _progressBar.Progress = tempProgress;
                }
            }
            catch (ArgumentException)
            {
            }
        }

        public double Progress
        {
            get => _progress;
            // The setter does not compare against the old value, so assigning the same value still
            // reapplies it to the bar.
            set
            {
                _progress = value;
                UpdateProgress();
            }
        }
        
        private PdfHeaderProgressBar _progressBar;

        private ExtendedLabel _titleLabel;

        private IconButton _selectAllButton;
        private IconButton _unselectAllButton;
        private IconButton _saveButton;

        private double _progress;
    }
}
