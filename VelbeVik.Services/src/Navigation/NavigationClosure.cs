/*
 * Holds a list of navigation items and answers lookups by content key. Each query takes the first
 * item whose ContentKey matches and copies its sub-item or new-item ids into a fresh array.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelbeVik.Services.Navigation
{
    public class NavigationClosure : List<NavigationItem>
    {
        public int[] GetSubItemsForContent(string contentId)
        {
            // If several items share a key, only the first one in list order is used.
            var ni = this.FirstOrDefault(_ => _.ContentKey == contentId);
                        
            if (ni == null)
            {
                return new int[0];
            }

            return ni.SubItems.ToArray();
        }

        public int GetNewSubItemsCount(string contentId)
        {
            var ni = this.FirstOrDefault(_ => _.ContentKey == contentId);

            // An unknown key gives 0 rather than an exception, just as the array lookups give an
            // empty array.
            return ni?.NewItems.Count ?? 0;
        }

        public int[] GetNewSubItems(string contentId)
        {
            var ni = this.FirstOrDefault(_ => _.ContentKey == contentId);

            if (ni == null)
            {
                return new int[0];
            }

            return ni.NewItems.ToArray();
        }
    }
}
