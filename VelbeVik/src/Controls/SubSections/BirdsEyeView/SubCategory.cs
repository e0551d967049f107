/*
 * Groups one title button with the item buttons listed under it, forming one section of the
 * details panel.
 */
using System.Collections.ObjectModel;

namespace VelbeVik.Controls.SubSections.BirdsEyeView
{
    public class SubCategory
    {
        public SubCategory()
        {
            Elements = new Collection<BevSubCategoryButton>();
        }
        
        public BevSubCategoryButton TitleLabel { get; set; }
        
        public Collection<BevSubCategoryButton> Elements { get; }
    }
}
