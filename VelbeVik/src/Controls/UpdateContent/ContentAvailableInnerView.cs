/*
 * A panel that offers pending updates in two optional sections: a content section, and an
 * offline-documents section with a change list and a link to the offline documents. Below them sit
 * an update button and two automatic-update checkboxes. Binding a ContentAvailableViewModel shows
 * each section only when its list has items, fills the subtitles with counts and summed sizes, and
 * copies the checkbox states. User actions flow back into the view model: header toggles store the
 * selection flags, fetch the total size for the button label and request redrawing, and the
 * automatic-update checkbox enables or disables the documents checkbox. OnGoodLayout stores the
 * title height and column bottom that Draw later uses for separators, so drawing depends on an
 * earlier layout pass.
 */
using System;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.NewContent;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;
using Size = Xamarin.Forms.Size;
using TextAlignment = Xamarin.Forms.TextAlignment;

namespace VelbeVik.Controls.UpdateContent
{
    public class ContentAvailableInnerView : TileButtonBase2
    {
        private readonly CheckBox _automaticDocumentsUpdateCheckBox;
        private readonly CheckBox _automaticUpdateCheckBox;
        private readonly double _margin = AppConstants.ContentMargin;
        private readonly TileButton2 _updateSelectedButton;
        private CheckBoxHeaderTitle _contentHeader;
        private ChangeList _documentsChanges;
        private CheckBoxHeaderTitle _documentsHeader;
        private ExtendedLabel _goToOffline;
        /// <summary>
        /// The bottom of the taller column, set in OnGoodLayout. It is the top of the update button
        /// and the lower end of the vertical divider drawn in Draw.
        /// </summary>
        private double _maxColumnHeight;
        /// <summary>
        /// The title text height plus one margin. Layout uses it to start the columns below the
        /// title, and DrawFrame and the divider use it to start below the title.
        /// </summary>
        private double _titleHeight;

        public ContentAvailableInnerView()
        {
            InitNewContents();
            InitNewDocuments();
            InitLabelsAndButtons();

            _updateSelectedButton = new TileButton2()
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                Text = "Update_Selected_Button".Localize()
            };
            Children.Add(_updateSelectedButton);

            _automaticUpdateCheckBox = new CheckBox
            {
                Text = "Enable_Automatic_Content_Update".Localize()
            };
            _automaticUpdateCheckBox.SelectionChanged += AutomaticUpdateCheckBoxOnSelectionChanged;
            Children.Add(_automaticUpdateCheckBox);

            _automaticDocumentsUpdateCheckBox = new CheckBox
            {
                Text = "Enable_Automatic_Documents_Update".Localize(),
                IsEnabled = false
            };
            _automaticDocumentsUpdateCheckBox.SelectionChanged += AutomaticDocumentsUpdateCheckBoxOnSelectionChanged;
            Children.Add(_automaticDocumentsUpdateCheckBox);
        }

        protected override bool IsDrawable => true;

        /// <summary>
        /// Writes to the view model only while one is bound. The view itself does not change.
        /// </summary>
        private void AutomaticDocumentsUpdateCheckBoxOnSelectionChanged(object sender, bool e)
        {
            if (BindingContext is ContentAvailableViewModel contentsViewModel)
            {
                contentsViewModel.AutomaticDocumentsUpdateIsSelected = e;
            }
        }

        /// <summary>
        /// The documents checkbox is enabled only while automatic update is on. Switching automatic
        /// update off also clears the documents checkbox.
        /// </summary>
        private void AutomaticUpdateCheckBoxOnSelectionChanged(object sender, bool e)
        {
            if (BindingContext is ContentAvailableViewModel contentsViewModel)
            {
                contentsViewModel.AutomaticUpdateIsSelected = e;
                _automaticDocumentsUpdateCheckBox.IsEnabled = e;
                if (!e)
                {
                    _automaticDocumentsUpdateCheckBox.Selected = false;
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            // Any other context returns before anything is touched, so the previous section
            // visibility stays as it was.
            if (!(BindingContext is ContentAvailableViewModel viewModel)) return;
            // The documents section and its link appear only when the list is non-null and
            // non-empty. Otherwise all three of its views are hidden.
            if (viewModel.AvailableDocuments != null && viewModel.AvailableDocuments.Any())
            {
                _documentsHeader.Enabled = true;
                _documentsHeader.IsVisible = true;
                _documentsChanges.IsVisible = true;
                _goToOffline.IsVisible = true;
                var count = viewModel.AvailableDocuments.Count();
                var contentSize = viewModel.AvailableDocuments.Sum(x => x.Size).ConvertSize();
                // The subtitle is the document count, the localized title, and the summed size in
                // parentheses.
                _documentsHeader.SubTitle = $"{count} {"ProductView_DocumentsSection_Title".Localize()} ({contentSize})";
                // The change list receives one string per document, in the form name followed by
                // its converted size in parentheses.
                _documentsChanges.BindingContext = viewModel.AvailableDocuments.Select(x => x.Name + " (" + x.Size.ConvertSize() + ")")
                    .ToList();
            }
            else
            {
                _documentsHeader.IsVisible = false;
                _documentsChanges.IsVisible = false;
                _goToOffline.IsVisible = false;
            }


            // The content header is shown only for a non-empty list and starts selected on every
            // bind.
            if (viewModel.AvailableContent != null && viewModel.AvailableContent.Any())
            {
                _contentHeader.Enabled = true;
                _contentHeader.IsVisible = true;
                var contentSize = viewModel.AvailableContent.Sum(x => x.Size).ConvertSize();
                _contentHeader.SubTitle = "New_Content".Localize() + " (" + contentSize + ")";
                _contentHeader.Selected = true;
            }
            else
            {
                _contentHeader.IsVisible = false;
            }

            _updateSelectedButton.Command = viewModel.UpdateCommand;
            // Earlier recognizers are removed on every binding-context change, so a rebind leaves
            // one tap handler on the label.
            _goToOffline.GestureRecognizers.Clear();
            _goToOffline.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = viewModel.ShowOfflineDocumentsCommand
            });

            // This path can only enable the documents checkbox. It starts disabled from the
            // constructor and is disabled again only by the automatic-update handler. Its Selected
            // value is copied even while it is disabled.
            _automaticUpdateCheckBox.Selected = viewModel.AutomaticUpdateIsSelected;
            if (viewModel.AutomaticUpdateIsSelected)
            {
                _automaticDocumentsUpdateCheckBox.IsEnabled = true;
            }
            _automaticDocumentsUpdateCheckBox.Selected = viewModel.AutomaticDocumentsUpdateIsSelected;
        }

        private void InitNewContents()
        {
            // Unlike the other texts, this title is a fixed string rather than a localized key.
            _contentHeader = new CheckBoxHeaderTitle
            {
                Icon = SvgImageProvider.UpdateContentIconSource,
                Title = "VelbeVik"
            };
            // Both headers share the UpdateButton handler, so toggling either one recomputes the
            // selection and the button label.
            _contentHeader.CheckBoxSelectionChanged += UpdateButton;
            Children.Add(_contentHeader);
        }

        private void InitNewDocuments()
        {
            _documentsHeader = new CheckBoxHeaderTitle
            {
                Icon = SvgImageProvider.UpdateDocumentsIconSource,
                Title = "Offline_Documents_Title".Localize()
            };

            _documentsHeader.CheckBoxSelectionChanged += UpdateButton;
            Children.Add(_documentsHeader);

            _documentsChanges = new ChangeList
            {
                Title = "What_New_Documents_Title".Localize()
            };
            Children.Add(_documentsChanges);

            _goToOffline = new ExtendedLabel
            {
                Text = "Offline_Documents_Button".Localize(),
                FontStyle = FontStyleProvider.FSStandard,
                FontAttributes = FontAttributes.Bold,
                TextColor = Colors.GrayTextColor()
            };
            Children.Add(_goToOffline);
        }

        /// <summary>
        /// Copies both header selections into the view model before asking it for the total size,
        /// so the total reflects the toggle that just happened.
        /// </summary>
        private void UpdateButton(object sender, object e)
        {
            if (!(BindingContext is ContentAvailableViewModel viewModel)) return;
            viewModel.SelectedNewContents = _contentHeader.Selected;
            viewModel.SelectedNewDocuments = _documentsHeader.Selected;

            var totalSize = viewModel.GetTotalUpdateSize();
            // A total of zero or less shows the bare localized label. A positive total appends the
            // converted size in parentheses.
            _updateSelectedButton.Text = totalSize > 0 ? "Update_Selected_Button".Localize() + " (" + totalSize.ConvertSize() + ")" : "Update_Selected_Button".Localize();
            MakeDirty();
            Invalidate();
        }

        private void InitLabelsAndButtons()
        {
            TitleLabel.Text = "Content_Available_Title".Localize();
            TitleLabel.FontStyle = FontStyleProvider.FSLarger;
            TitleLabel.FontAttributes = FontAttributes.Bold;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
        }


        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // If either section is hidden, one column is used. On large screens that remaining
            // section is also centered horizontally.
            var columnCount = AppConstants.IsSmallScreen ? 1 : 2;
            var centerHeading = false;
            if (!_contentHeader.IsVisible || !_documentsHeader.IsVisible)
            {
                columnCount = 1;
                if (AppConstants.IsSmallScreen == false)
                    centerHeading = true;
            }

            var columnDivider = AppConstants.IsSmallScreen ? 2 : 6;
            // Example with margin 16: on a large screen of width 800 with two columns each column
            // is (800 − 96) / 2 = 352, and with one column it is 704. On a small screen of width
            // 360 it is (360 − 32) / 1 = 328.
            var columnWidth = (width - columnDivider * _margin) / columnCount;
            var titleSize = TitleLabel.MeasureText(width, double.PositiveInfinity);
            if (shouldLayout)
            {
                TitleLabel.Layout(new Rectangle(0, _margin, width, titleSize.Height));
            }

            _titleHeight = titleSize.Height + _margin;
            // The start offsets scale with the column count. Example: with margin 16 and a 24-unit
            // title (_titleHeight 40), two columns start at x 32 and y 72, and one column starts
            // at x 16 and y 56.
            double newContentX = columnCount * _margin;
            double newContentY = columnCount * _margin + _titleHeight;
            double newContentHeight = 0;
            if (_contentHeader.IsVisible)
            {
                var size = _contentHeader.GoodMeasure(columnWidth, double.PositiveInfinity, MeasureConstraint.Width);
                // Centering uses the header's measured width, not the column width it is laid out
                // with.
                var centerPosX = (width - size.Width)  / 2;
                if (centerHeading)
                    newContentX = centerPosX;
                if (shouldLayout)
                {
                    _contentHeader.Layout(GetBounds(newContentX, newContentY, columnWidth, size.Height));
                }
                newContentY += size.Height + _margin / 2;
                // Records the bottom of the content column plus half a margin, and stays 0 when
                // that section is hidden.
                newContentHeight = newContentY + _margin / 2;
            }

            // The documents parts are measured even when hidden, because their sizes are also
            // needed for centering.
            var documentsSize = _documentsHeader.GoodMeasure(columnWidth, double.PositiveInfinity, MeasureConstraint.Width);
            var documentsListSize = _documentsChanges.GoodMeasure(columnWidth, double.PositiveInfinity, MeasureConstraint.Width);
            var goToOfflineSize = _goToOffline.MeasureText(columnWidth, double.PositiveInfinity);
            if (AppConstants.IsSmallScreen)
            {
                newContentY += _margin / 2;
            }
            else
            {
                // On large screens the documents column restarts at the top, one column width plus
                // two margins to the right of the content header's laid-out X. Example: 32 + 352 +
                // 32 gives 416, and with width 800 that column ends 32 units from the right edge.
                newContentX = _contentHeader.X + columnWidth + 2 * _margin;
                newContentY = columnCount * _margin + _titleHeight;
            }

            double offlineDocumentsHeight = 0;
            // Only the centered case needs the widest of the three document parts, so the others
            // use 0.
            double offlineDocumentsMaxSize = centerHeading ? Math.Max(documentsSize.Width, Math.Max(documentsListSize.Width, goToOfflineSize.Width)) : 0;

            if (_documentsHeader.IsVisible)
            {
                if (centerHeading)
                {
                    // Centering uses the widest part so that the header, list and link share one
                    // left edge.
                    newContentX = (width - offlineDocumentsMaxSize) / 2;
                }
                if (shouldLayout)
                {
                    _documentsHeader.Layout(GetBounds(newContentX, newContentY, columnWidth, documentsSize.Height));
                }
                newContentY += documentsSize.Height + _margin / 2;
                if (shouldLayout)
                {
                    _documentsChanges.Layout(new Rectangle(newContentX, newContentY, columnWidth, documentsListSize.Height));
                }
                newContentY += documentsListSize.Height + _margin / 2;
                if (shouldLayout)
                {
                    _goToOffline.Layout(new Rectangle(newContentX, newContentY, columnWidth, goToOfflineSize.Height));
                }
                newContentY += goToOfflineSize.Height;
                // The bottom of the documents column plus one margin, and stays 0 when that
                // section is hidden.
                offlineDocumentsHeight = newContentY + _margin;
            }
            // Both column bottoms are absolute Y values, so the larger one is where the update
            // button starts. On small screens the documents column lies below the content column.
            _maxColumnHeight = Math.Max(newContentHeight, offlineDocumentsHeight);
            var updateButtonSize = _updateSelectedButton.Measure(width, double.PositiveInfinity).Request;
            if (shouldLayout)
            {
                // The button is centered horizontally on the full width.
                _updateSelectedButton.Layout(GetBounds((width - updateButtonSize.Width) / 2, _maxColumnHeight, updateButtonSize.Width, updateButtonSize.Height));
            }
            newContentY = _maxColumnHeight + updateButtonSize.Height + _margin;

            var sizeAU = _automaticUpdateCheckBox.Measure(columnWidth, double.PositiveInfinity).Request;
            var sizeAU2 = _automaticDocumentsUpdateCheckBox.Measure(columnWidth, double.PositiveInfinity).Request;
            // Both checkboxes share one X, chosen so the wider of the two is centered, which keeps
            // their left edges aligned.
            var widthAU = (width - Math.Max(sizeAU.Width, sizeAU2.Width)) / 2;

            if (shouldLayout)
            {
                _automaticUpdateCheckBox.Layout(GetBounds(widthAU, newContentY, sizeAU.Width, sizeAU.Height));
            }
            newContentY += sizeAU.Height + AppConstants.StandardSpace;

            if (shouldLayout)
            {
                _automaticDocumentsUpdateCheckBox.Layout(GetBounds(widthAU, newContentY, sizeAU2.Width, sizeAU2.Height));
            }
            newContentY += sizeAU2.Height;

            // The reported height adds one more _titleHeight below the bottom of the last
            // checkbox.
            return new Size(width, newContentY + _titleHeight);
        }

        /// <summary>
        /// Small screens draw full-width separators half a margin above each visible header and
        /// above the update button. Larger screens draw a frame, plus a vertical divider at
        /// mid-width when both sections are shown. The divider runs from below the title to half a
        /// margin above _maxColumnHeight.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvas canvas = e.Surface.Canvas;
            SKRectI rect = e.Info.Rect;
            if (AppConstants.IsSmallScreen)
            {
                if (_contentHeader.IsVisible)
                {
                    DrawHorizontalLine(canvas, rect, _contentHeader.Y - _margin / 2);
                }
                if (_documentsHeader.IsVisible)
                {
                    DrawHorizontalLine(canvas, rect, _documentsHeader.Y - _margin / 2);
                }
                DrawHorizontalLine(canvas, rect, _updateSelectedButton.Y - _margin / 2);
            }
            else
            {
                DrawFrame(canvas, new SKRect(rect.Left, rect.Top, rect.Width, rect.Height));
                if (_contentHeader.IsVisible && _documentsHeader.IsVisible)
                {
                    canvas.DrawLine(new SKPoint(rect.Width / 2f, (float)(2 * _margin + 0.5 + _titleHeight)), new SKPoint(rect.Width / 2f, (float)(_maxColumnHeight - _margin / 2 - 0.5)),
                        SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor()));
                }
            }
        }

        private void DrawHorizontalLine(SKCanvas canvas, SKRect rect, double y)
        {
            // View units are converted to canvas pixels with ScaleDimension, and the line is inset
            // by half a margin at each end.
            var x0 = EmptyTileButton.ScaleDimension(_margin / 2);
            var y0 = EmptyTileButton.ScaleDimension(y);
            var left = new SKPoint(x0, y0);
            var right = new SKPoint(rect.Width - x0, y0);
            canvas.DrawLine(left, right, SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor()));
        }

        /// <summary>
        /// Strokes a 1-pixel rectangle inset horizontally by the scaled margin plus 1. Its top sits
        /// at the scaled title height plus half the scaled margin plus 1, and its bottom 1 pixel
        /// above the canvas bottom. Example: a scaled margin of 32 and a scaled title of 80 give
        /// sides at x 33 and a top at y 97.
        /// </summary>
        private void DrawFrame(SKCanvas canvas, SKRect rect)
        {
            var x = 0f;
            var x1 = EmptyTileButton.ScaleDimension(_margin);
            x = Math.Max(x, x1) + 1;
            var y0 = EmptyTileButton.ScaleDimension(_titleHeight);
            var leftTop = new SKPoint(x, x1 / 2 + 1 + y0);
            var rightTop = new SKPoint(rect.Width - x, x1 / 2 + 1 + y0);
            var leftBottom = new SKPoint(x,
                rect.Height -
                1);
            var rightBottom = new SKPoint(rect.Width - x, rect.Height - 1);
            var path = new SKPath();
            path.MoveTo(leftTop);
            path.LineTo(rightTop);
            path.LineTo(rightBottom);
            path.LineTo(leftBottom);
            path.Close();
            canvas.DrawPath(path, SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor(), SKPaintStyle.Stroke, 1));
        }
    }
}
