/*
 * Builds the header's section controls from a StickyHeaderViewModelBase's Sections. The controls
 * are built lazily in OnSizeAllocated while the list is empty, so a new binding context empties
 * the list and forces a layout to rebuild them. A width change that comes with an orientation
 * change triggers a scroll refresh.
 */
using VelbeVik.Base.StickyHeaderBase;
using VelbeVik.Controls;
using VelbeVik.Controls.StickyHeader;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.SubViews.StickyHeader
{
    public class StickyHeaderView : StickyHeaderBase<StickyHeaderViewModelBase>
    {
        private StickyHeaderViewModelBase _stickyHeaderViewModel;
        private List<StickyHeaderControl> _headerControls;
        private double _previousWidth;
        private bool _isPortrait;

        protected override void AddContent()
        {
            _headerControls = new List<StickyHeaderControl>();
            SetHeightProperty(AppConstants.StickyHeaderSectionMaxHeight);
        }
        protected override async void OnSizeAllocated(double width, double height)
        {
            // The first call counts as an orientation change whenever the device is portrait,
            // since _isPortrait starts false.
            var hasOrientationChanged = _isPortrait != AppConstants.IsPortrait;
            _isPortrait = AppConstants.IsPortrait;

            // Width differences of 1 unit or less are ignored.
            bool hasWidthChanged = Math.Abs(_previousWidth - width) > 1;

            // Until AddContent creates the list, this comparison is false and no sections are
            // built.
            if (_headerControls?.Count == 0)
            {
                AddSections();
            }

            if (hasWidthChanged)
            {
                _previousWidth = width;

                if (hasOrientationChanged)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // On iOS there is a 50 ms wait before the refresh. On that path the rest
                        // of the method, including base.OnSizeAllocated, runs after the caller has
                        // returned.
                        await Task.Delay(50);
                    }
                    RefreshScrollAfterRotation();
                }
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnBindingChanged(StickyHeaderViewModelBase context)
        {
            _stickyHeaderViewModel = context;
            // The list is replaced only if it exists, and the empty list makes the next size
            // allocation rebuild the sections.
            if (_headerControls != null)
                _headerControls = new List<StickyHeaderControl>();
            ForceLayout();
        }
        private void AddSections()
        {
            if (_stickyHeaderViewModel?.Sections == null)
                return;

            _headerControls.Clear();
            // Sections are added in reverse, so the last section comes first in _headerControls.
            for (int i = _stickyHeaderViewModel.Sections.Count - 1; i > -1; i--)
            {
                _headerControls.Add(new StickyHeaderControl()
                {
                    Guid = _stickyHeaderViewModel.Sections[i].Guid,
                    Text = _stickyHeaderViewModel.Sections[i].Title,
                    AutomationId = _stickyHeaderViewModel.Sections[i].AutomationId,
                    VerticalOptions = LayoutOptions.Fill,
                    Icon = _stickyHeaderViewModel.Sections[i].Icon,
                    MinimumHeight = AppConstants.StickyHeaderSectionMinHeight
                });
            }

            // The controls reach the header only when Header is set.
            if (Header != null)
                Header.Sections = _headerControls;
        }
    }
}
