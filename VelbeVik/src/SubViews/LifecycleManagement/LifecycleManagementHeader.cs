/*
 * Builds the search panel at the top of the lifecycle view: a title, a collapsible filter section,
 * a toggle for it, a PDF download button and a busy indicator. The toggle flips one flag that
 * drives the filters' visibility, the toggle's icon and text, and whether layout reserves space
 * for the filters. Once a view model is bound, its download command goes to the PDF button and its
 * busy event drives the indicator. Layout stacks the parts vertically and returns the total
 * height.
 */
namespace VelbeVik.SubViews.LifecycleManagement
{
    using VelbeVik.Controls.ControlsBase;
    using VelbeVik.Services.Language;
    using VelbeVik.Services.Utilities;
    using VelbeVik.SubViews.Products;
    using VelbeVik.Utilities;
    using VelbeVik.Utilities.Image;
    using VelbeVik.Utilities.Layout;
    using Xamarin.Forms;

    public class LifecycleManagementHeader : TileButtonBase2
    {
        private readonly LifecycleFilterSection _filtersSection;
        private readonly ActivityIndicator _activityIndicator;
        private readonly GoToButton _showFiltersButton;
        private readonly GoToButton _downloadPdfButton;
        /// <summary>
        /// True while the filter section is shown; it starts true, so the first layout includes the
        /// filters and the toggle offers to hide them.
        /// </summary>
        private bool _filtersVisible;

        public LifecycleManagementHeader()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSTitle;
            TitleLabel.Text = "LifecycleManagement_SearchBy".Localize();
            _filtersSection = new LifecycleFilterSection();
            _activityIndicator = new ActivityIndicator
            {
                IsVisible = false,
            };

            _showFiltersButton = new GoToButton
            {
                AutomationId = "ToggleAdvancedBtn",
                Command = new DelegateCommand(ToggleFiltersVisibility),
                Icon = SvgImageProvider.ExpandUpIconRed,
                IsRecycleElement = true,
            };

            _downloadPdfButton = new GoToButton
            {
                AutomationId = "DownloadPdfBtn",
                Text = "LifecycleManagement_DownloadPdf".Localize(),
                Icon = SvgImageProvider.DownloadIconSourceRedSmall,
                IsRecycleElement = true,
            };

            Children.Add(_activityIndicator);
            Children.Add(_filtersSection);
            Children.Add(_showFiltersButton);
            Children.Add(_downloadPdfButton);

            _filtersVisible = true;
            // Gives the toggle its text before the first click.
            UpdateButtonText();
        }

        protected override bool IsDrawable => true;

        private void ToggleFiltersVisibility()
        {
            _filtersVisible = !_filtersVisible;
            // The up icon goes with visible filters and the down icon with hidden ones, matching
            // the constructor's initial state.
            _showFiltersButton.Icon = _filtersVisible ? SvgImageProvider.ExpandUpIconRed : SvgImageProvider.ExpandDownIconRed;

            _filtersSection.IsVisible = _filtersVisible;
            UpdateButtonText();

            // The height OnGoodLayout returns depends on the flag, so the header is marked dirty
            // after each toggle.
            MakeDirty();
        }

        private void UpdateButtonText()
        {
            _showFiltersButton.Text = _filtersVisible ? "SubProductFilter_HideAdvanced".Localize() : "SubProductFilter_ShowAdvanced".Localize();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is not LifecycleManagementViewModel viewModel)
            {
                return;
            }

            // The PDF button has no command until a view model is bound.
            _downloadPdfButton.Command = viewModel.DownloadPdfCommand;
            // May be raised off the UI thread, so the indicator update is posted to the main
            // thread; once a search ends the header is invalidated.
            viewModel.IsBusyChanged += (_, _) => Device.BeginInvokeOnMainThread(() =>
            {
                _activityIndicator.IsVisible = viewModel.IsBusy;
                _activityIndicator.IsRunning = viewModel.IsBusy;

                if (!viewModel.IsBusy)
                {
                    Invalidate();
                }
            });
        }

        /// <summary>
        /// Title, then the filters when shown, then a row with the toggle on the left and the PDF
        /// button on the right; the busy indicator is centred over that row.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Top margin is the content margin and there is no bottom margin; the sides use the
            // standard space on small screens, otherwise the content margin.
            var margin = ComputeMargin();
            var innerWidth = width - margin.Left - margin.Right;
            var y = margin.Top;

            var titleSize = TitleLabel.MeasureText(innerWidth);
            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(margin.Left, y, titleSize.Width, titleSize.Height));
            }
            y += titleSize.Height + AppConstants.StandardSpace;

            // Hidden filters are neither measured nor laid out and add no spacing, so the header
            // shrinks by their height plus one standard space.
            if (_filtersVisible)
            {
                var filtersSize = _filtersSection.GoodMeasure(innerWidth, double.PositiveInfinity);
                if (shouldLayout)
                {
                    _filtersSection.Layout(GetBounds(margin.Left, y, innerWidth, filtersSize.Height));
                }
                y += filtersSize.Height + AppConstants.StandardSpace;
            }

            // Each button is limited to half the inner width so both fit in one row.
            var toggleSize = _showFiltersButton.GoodMeasure(innerWidth / 2, double.PositiveInfinity);
            var pdfSize = _downloadPdfButton.GoodMeasure(innerWidth / 2, double.PositiveInfinity);
            // The row is as tall as the taller button.
            var rowHeight = System.Math.Max(toggleSize.Height, pdfSize.Height);
            var indicatorSize = AppConstants.ButtonSize;
            if (shouldLayout)
            {
                _showFiltersButton.Layout(GetBounds(margin.Left, y, toggleSize.Width, toggleSize.Height));
                _downloadPdfButton.Layout(GetBounds(width - margin.Right - pdfSize.Width, y, pdfSize.Width, pdfSize.Height));
                // Centred across the full width rather than the inner width, and vertically within
                // the row: a 40-high row with a 30 indicator gives an offset of 5.
                _activityIndicator.Layout(GetBounds(ComputeStart(width, indicatorSize), y + ComputeStart(rowHeight, indicatorSize), indicatorSize, indicatorSize));
            }

            // The returned height ends one standard space below the button row.
            return new Size(width, y + rowHeight + AppConstants.StandardSpace);
        }

        private static double ComputeStart(double availableSpace, double controlSize)
        {
            // Negative when the control is larger than the space, which centres it with equal
            // overhang on both sides.
            return (availableSpace - controlSize) / 2;
        }

        private Thickness ComputeMargin()
        {
            var margin = new Thickness(0, AppConstants.ContentMargin, 0, 0);
            var horizontalMargin = AppConstants.IsSmallScreen ? AppConstants.StandardSpace : AppConstants.ContentMargin;
            margin.Left = horizontalMargin;
            margin.Right = horizontalMargin;

            return margin;
        }
    }
}
