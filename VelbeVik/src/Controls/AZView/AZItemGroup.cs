/*
 * A collection of items grouped under a name, with a count, an expanded flag and a separate
 * Children list, for the A–Z views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Services.Utilities;
using VelbeVik.ViewModels.Interfaces;

namespace VelbeVik.Controls.AZView
{
    public class AZItemGroup<T> : Collection<T>, IItemsGroup
    {
        public AZItemGroup()
        {
        }

        public AZItemGroup(IList<T> collection) : base(collection)
        {
        }

        public string Name { get; set; }
        public string AutomationId { get; set; }
        public int TotalCount { get; set; }
        public bool IsExpanded { get; set; }

        /// <summary>
        /// The first character of Name, so "Apple" gives "A"; a null, empty or whitespace-only name
        /// gives an empty string.
        /// </summary>
        public string FirstLetter
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Name))
                    return String.Empty;
                return Name.Substring(0, 1);
            }
        }

        /// <summary>
        /// Held apart from the items stored in the collection itself; AZLayout reads this list.
        /// </summary>
        public List<ContextMenuViewItem<Services.ContentItem.ContentItem>> Children = new List<ContextMenuViewItem<Services.ContentItem.ContentItem>>();

     
    }
}
