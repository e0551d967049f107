/*
 * Declares a top bar styling lookup that lists item types and returns the IconStyle for a given
 * type.
 */
using System.Collections.Generic;
using VelbeVik.Controls;
using VelbeVik.Controls.TopBar;

namespace VelbeVik.VmServices.TopBar
{
    public interface ITopBarStyleManager
    {
        IEnumerable<TopBarItemType> GetItemTypes();

        IconStyle GetStyleForItem(TopBarItemType type);
    }
}
