/*
 * Popout context carrying the list entries to show and the command that closes the popout.
 */
using System.Collections.Generic;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Controls.PopOutMenu
{
    public class ItemsListPopOutContext : IPopOutContext
    {
        public IEnumerable<ContextListItem> Items { get; set; }
        public DelegateCommand CloseCommand { get; set; }
    }
}
