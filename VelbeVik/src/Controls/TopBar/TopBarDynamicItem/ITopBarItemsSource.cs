/*
 * Supplies the sequence of TopBarItem entries to show in the top bar.
 */
using System.Collections.Generic;

namespace VelbeVik.Controls.TopBar.TopBarDynamicItem
{
    public interface ITopBarItemsSource
    {
        IEnumerable<TopBarItem> TopBarItems { get; }
    }
}
