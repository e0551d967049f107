/*
 * List view of sticky-header sections. Assigning SubSection rewires each section's ItemSelected
 * event to this list. A selection in any section deselects all the others and is raised again as
 * SideListItemSelected, with the matching section as sender.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Controls.Buttons;
using VelbeVik.SubViews.StickyHeader;
using Xamarin.Forms;

namespace VelbeVik.Controls.StickyHeader
{
    public class StickyHeaderSideList : ListView
    {
        List<StickyHeaderViewModelBase.Section> _subSection;

        public StickyHeaderSideList(ListViewCachingStrategy strategy) : base(strategy)
        {
            HideScrollBar = true;
            HasUnevenRows = true;
            BackgroundColor = Colors.SideListBackgroundColor();
            SeparatorColor = Color.Transparent;
            SeparatorVisibility = SeparatorVisibility.None;
            // Rows are SideListCell instances with uneven heights and no separators.
            ItemTemplate = new DataTemplate(typeof(SideListCell));
            _subSection = new List<StickyHeaderViewModelBase.Section>();
        }

        public bool HideScrollBar { get; set; }

        public List<StickyHeaderViewModelBase.Section> SubSection
        {
            get => _subSection;
            set
            {
                // Handlers are removed from the previous sections first, so a replaced list no
                // longer reaches this control.
                if (_subSection != null)
                {
                    foreach (var section in _subSection)
                    {
                        section.ItemSelected -= OnSideListItemSelected;
                    }
                }

                _subSection = value;
                // The list hides itself when given null or an empty list; for null, the old
                // ItemsSource stays set.
                IsVisible = _subSection != null && _subSection.Count > 0;
                if (_subSection != null)
                {
                    foreach (var section in _subSection)
                    {
                        section.ItemSelected += OnSideListItemSelected;
                    }

                    BeginRefresh();
                    ItemsSource = _subSection;
                    EndRefresh();
                }
            }
        }

        void OnSideListItemSelected(object sender, EventArgs eventArgs)
        {
            foreach (var section in _subSection)
            {
                // Sections match by Guid; if several share it, the event is raised once for each.
                if (section.Guid == ((StickyHeaderViewModelBase.Section) sender).Guid)
                {
                    SideListItemSelected?.Invoke(section, EventArgs.Empty);
                }
                else
                {
                    section.Selected = false;
                }
            }
        }

        public event EventHandler SideListItemSelected;
    }
}
