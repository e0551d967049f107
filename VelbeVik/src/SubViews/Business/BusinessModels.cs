/*
 * Item models carried in BusinessSection.Items. Each subclass adds the data for one kind of
 * business view, and all of them share Title from the base. Several hold nested lists of per-entry
 * models, which the views turn into child views one by one.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Business
{
    /// <summary>
    /// Abstract, so only subclasses appear as items. Views tell the kinds apart by type-checking
    /// their BindingContext, as BusinessEllipseWithIconsView and BusinessImageWithDescriptionView
    /// do.
    /// </summary>
    public abstract class BusinessItem
    {
        public string Title { get; set; }
    }

    public class BusinessParagraphItem : BusinessItem
    {
        public bool IsBold { get; set; }
        public string Paragraph { get; set; }
    }

    public class BusinessIconsGridItem : BusinessItem
    {
        public IEnumerable<BusinessGridElementModel> BusinessGridTextItems { get; set; }
    }

    public class BusinessTitleWithLineItem : BusinessItem
    {
    }

    public class BusinessTitleItem : BusinessItem
    {
        public string Subtitle { get; set; }
    }

    public class BusinessImageWithTitleItem : BusinessItem
    {
        public string ImagePath { get; set; }
        public string Subtitle { get; set; }
    }

    public class BusinessImageWithDescriptionItem : BusinessItem
    {
        /// <summary>
        /// BusinessImageWithDescriptionView skips any entry whose Title and Description are both
        /// null or empty.
        /// </summary>
        public IEnumerable<BusinessImageWithDescriptionSingleItemModel> Items { get; set; }
    }

    public class BusinessImageWithDescriptionSingleItemModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImagePath { get; set; }
    }

    public class BusinessIconWithTextItem : BusinessItem
    {
        public ImageProxy ImageProxy { get; set; }
    }

    public class BusinessEllipseWithIconsItem : BusinessItem
    {
        /// <summary>
        /// BusinessEllipseWithIconsView shows only the first five entries.
        /// </summary>
        public IEnumerable<BusinessEllipseSingleIconWithText> Items { get; set; }
    }

    public class BusinessEllipseSingleIconWithText
    {
        public string Title { get; set; }
        public ImageProxy Icon { get; set; }
        /// <summary>
        /// Defaults to true, so the label is drawn above the icon unless this is set to false.
        /// </summary>
        public bool DrawLabelFirst { get; set; } = true;
    }

    public class BusinessEmptyItem : BusinessItem
    {
        public int HeightRequest { get; set; }
    }

    public class BusinessTextWithLineItem : BusinessItem
    {
    }

    public class BusinessTextListWithTitleItem : BusinessItem
    {
        public IEnumerable<BusinessTextListWithTitleItemSingleItem> Items { get; set; }
    }

    public class BusinessTextListWithTitleItemSingleItem
    {
        public string Title { get; set; }
        public string Labels { get; set; }
    }
}
