/*
 * Data shapes for a business page: a page model with texts, image placement options and a list of
 * grid sections; each section's row, column, span and items; and one text line of an icon grid
 * element.
 */
using System.Collections.Generic;
using VelbeVik.Controls.ControlsBase;

namespace VelbeVik.SubViews.Business
{
    public class BusinessModel
    {
        public string Key { get; set; }

        public string Image { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Description { get; set; }
        public string AdditionalDescription { get; set; }
        public string GridTitle { get; set; }

        public bool HideGridsLine { get; set; }

        public bool HideOverlay { get; set; }

        public ImageAlignment ImageAlignment { get; set; }
        public ImageOverlayAlignment ImageOverlayAlignment { get; set; }
        public IList<BusinessSection> Sections { get; set; }
    }

    public class BusinessSection
    {
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }

        /// <summary>
        /// Defaults to 1, so a section with no span given covers one column.
        /// </summary>
        public int ColumnSpan { get; set; } = 1;

        public bool IgnoreColumnsHeightInRow { get; set; }
        public bool HideOnMobileDevices { get; set; }

        public IEnumerable<BusinessItem> Items { get; set; }
    }

    /// <summary>
    /// BusinessIconGridElement reads these flags: IsHighlighted selects the font ahead of IsBold,
    /// and IsRed selects the red text color.
    /// </summary>
    public class BusinessGridTextItem
    {
        public string Text { get; set; }
        public bool IsHighlighted { get; set; }
        public bool IsBold { get; set; }
        public bool IsRed { get; set; }
    }
}
