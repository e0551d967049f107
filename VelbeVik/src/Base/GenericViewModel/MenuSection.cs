/*
 * Holds the list of menu items that make up one menu section.
 */
using System.Collections.Generic;
using VelbeVik.SubViews.Hamburger;
namespace VelbeVik.Base.GenericViewModel
{
    public class MenuSection
    {
        public IList<MenuListItem> MenuItems { get; set; }
    }
}
