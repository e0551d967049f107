/*
 * Holds one category: a content item, a title and a list of navigation sub-items, which the
 * constructor creates empty so it starts non-null.
 */
using System.Collections.Generic;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Navigation;

namespace VelbeVik.Controls.SubSections.BirdsEyeView
{
    public class BevCategory
    {
        public BevCategory()
        {
            SubItems = new List<NavigationElement>();
        }

        public ContentItem CategoryContentItem { get; set; }

        public string Title { get; set; }

        public IList<NavigationElement> SubItems { get; set; }
    }
}
