using System.Collections.Generic;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Controls.PopoutMenu
{
    /// <summary>
    /// Context object for ShowMore context menu popout
    /// </summary>
    public class ShowMorePopOutContext : IPopOutContext
    {
        /// <summary>
        /// Gets or sets the menu items.
        /// </summary>
        /// <value>
        /// The menu items.
        /// </value>
        public IEnumerable<ShowMoreContextMenuItem> MenuItems { get; set; }

        /// <summary>
        /// Gets or sets the close command.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public DelegateCommand CloseCommand { get; set; }
    }
}
