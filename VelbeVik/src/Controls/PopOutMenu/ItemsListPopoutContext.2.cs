/*
 * Holds the items that ButtonListPopout turns into buttons, plus a close command.
 */
using System.Collections.Generic;
using VelbeVik.Utilities;

namespace VelbeVik.Controls.PopoutMenu
{
    public class ItemsListPopoutContext : IPopoutContext
    {
        public IEnumerable<ContextListItem> Items { get; set; }
        public DelegateCommand CloseCommand { get; set; }
    }
}
