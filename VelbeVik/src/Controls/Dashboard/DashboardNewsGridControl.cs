/*
 * Shows a header title, a grid of the first few news items and a show-more button that displays
 * the total item count. Setting ItemsSource runs CalcElements to pick how many items to show. It
 * then runs UpdateSource to slice the list and bind it to the grid, and requests a redraw and a
 * re-measure. Layout repeats CalcElements and refreshes the slice when the count changed, so the
 * visible count follows AppConstants.IsSmallScreen at layout time. With no items to show, the
 * control measures as zero size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class DashboardNewsGridControl : Controls.ControlsBase.TileButtonBase2
    {
        private readonly NewsGridItemView _newsGridItemView;
        private readonly GoToButton _showMoreButton;
        private IEnumerable<NewsContentPO> _itemsSource;
        /// <summary>
        /// The slice bound to the grid; it is null until a non-null source is set, and layout
        /// collapses the control while it is null or empty.
        /// </summary>
        private List<NewsContentPO> _newsItems;
        /// <summary>
        /// Number of items to show, set by CalcElements: 1 on a small screen, otherwise 6, or the
        /// item count when that is lower; it starts at 0.
        /// </summary>
        private int _newsVisible;

        public DashboardNewsGridControl()
        {
            Initialize();

            _showMoreButton = new GoToButton
            {
                AutomationId = "NewsShowMoreBtn",
                Icon = SvgImageProvider.ShowMoreIconSource,
                BackgroundColor = Color.Transparent,
                Text = "Show_More".Localize(),
                FontStyle = FontStyleProvider.FSAllCaps,
                TextColor = Colors.GrayTextColor(),
                Kind = TileButton2.TileButtonStyle.None
            };
            Children.Add(_showMoreButton);

            _newsGridItemView = new NewsGridItemView();
            Children.Add(_newsGridItemView);
        }

        protected override bool IsDrawable => false;

        public DelegateCommand ShowMoreNewsButtonCommand
        {
            set => _showMoreButton.Command = value;
        }

        public IEnumerable<NewsContentPO> ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                // CalcElements must run first, because UpdateSource slices by the count it leaves
                // in _newsVisible.
                CalcElements();
                UpdateSource();
                Invalidate();
                this.InvalidateMeasure();
            }
        }

        private void Initialize()
        {
            Text = "Dashboard_News_Title".Localize();
            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            BackgroundColor = Colors.DashboardBackgroundColor();
        }

        private void UpdateSource()
        {
            // A null source leaves the previous slice, binding and button text in place.
            if (_itemsSource == null)
            {
                return;
            }

            var newsItems = _itemsSource.ToList();

            // The button text is posted to the main thread while the slice below is bound on the
            // calling thread; nine items give the localized text, two spaces and (9).
            Device.BeginInvokeOnMainThread(() =>
            {
                _showMoreButton.Text = $"{"Show_More".Localize()}  ({newsItems.Count})";
            });

            // When fewer items exist than _newsVisible, the grid gets an empty list rather than a
            // partial one.
            _newsItems = _newsVisible > newsItems.Count ? new List<NewsContentPO>() : newsItems.GetRange(0, _newsVisible);
            _newsGridItemView.BindingContext = _newsItems;
        }

        private bool CalcElements()
        {
            // Returns true only when _newsVisible changed. On a large screen with 4 items and
            // _newsVisible 0, the cap becomes 6 and is lowered to 4, and the call returns true;
            // the next call resets to 6, lowers to 4 again and returns false.
            var maxVisible = AppConstants.IsSmallScreen ? 1 : 6;
            var newsVisible = _newsVisible;
            // Compares against the cap, not the clamped value, so a count clamped below 6 is
            // clamped again on every call; at the cap, a source with fewer items is clamped too.
            if (maxVisible == _newsVisible && !(_itemsSource?.Count() < maxVisible))
            {
                return false;
            }

            _newsVisible = maxVisible;
            if (_itemsSource == null)
            {
                return true;
            }

            var count = _itemsSource?.Count();
            // The maxVisible > 1 test keeps the small-screen cap at 1 even for an empty source,
            // which makes UpdateSource bind an empty list.
            if (count < _newsVisible && count != null && (maxVisible > 1))
            {
                _newsVisible = _itemsSource?.Count() ?? 0;
            }

            return (newsVisible != _newsVisible);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if ((_newsItems != null) && _newsItems.Any())
            {
                double titleTop = 2F * AppConstants.StandardSpace;
                var titleHeight = TitleLabel.MeasureText(width).Height;
                TitleLabel.Layout(GetBounds(0, titleTop, width, titleHeight));

                // A small screen omits the extra StandardSpace below the title.
                titleTop += AppConstants.IsSmallScreen
                            ? Math.Ceiling(titleHeight)
                            : Math.Ceiling(titleHeight) +
                              AppConstants.StandardSpace;


                // Re-checks the visible count at layout time and refreshes the bound slice only
                // when it changed.
                if (CalcElements())
                {
                    UpdateSource();
                }


                // The grid is measured and placed one unit narrower than the control.
                var gridSize = _newsGridItemView.GoodMeasure(width - 1, double.PositiveInfinity,
                    MeasureConstraint.Width);
                if (shouldLayout)
                {
                    _newsGridItemView?.Layout(new Rectangle(0, titleTop, width - 1, gridSize.Height));
                }

                titleTop += gridSize.Height;

                var btnSize = _showMoreButton.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
                if (shouldLayout)
                {
                    _showMoreButton.Layout(GetBounds(0, titleTop, btnSize.Width, btnSize.Height));
                }

                titleTop += btnSize.Height + AppConstants.StandardSpace;
                return new Size(width, titleTop);
            }

            // With nothing to show, the grid is shrunk to a 1 by 1 box and the control reports
            // zero size.
            _newsGridItemView?.Layout(GetBounds(0, 0, 1, 1));
            return Size.Zero;
        }
    }
}
