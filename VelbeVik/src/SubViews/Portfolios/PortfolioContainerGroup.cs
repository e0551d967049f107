/*
 * Groups portfolio context-menu view items under one id for the A–Z list, and uses that same id as
 * the group's automation id.
 */
using System.Collections.Generic;
using VelbeVik.Utilities;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.AZView;
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioContainerGroup : AZItemGroup<ContextMenuViewItem<IMySelectionFilterItem>>
    {
        /// <summary>
        /// Wraps an existing list of items; the id given here becomes both the Id and the
        /// AutomationId.
        /// </summary>
        public PortfolioContainerGroup(IList<ContextMenuViewItem<IMySelectionFilterItem>> collection, string id)
            : base(collection)
        {
            Id = id;
            AutomationId = id;
        }

        /// <summary>
        /// Takes its contents from the base's parameterless constructor, with the same id handling.
        /// </summary>
        public PortfolioContainerGroup(string id)
        {
            Id = id;
            AutomationId = id;
        }

        public string Id { get; }
    }
}
