/*
 * One parent-child link of the navigation graph, stored in the SQLite table Navigation and read
 * from JSON under short names. Only ParentKey and ContentKey are stored columns, both indexed for
 * lookup in either direction; IsNew and the two integer lists exist only in memory or JSON.
 */
using System.Collections.Generic;
using System.Diagnostics;
using VelbeVik.Services.Base.Repository;
using Newtonsoft.Json;
using SQLite;

namespace VelbeVik.Services.Navigation
{
	[Table("Navigation")]
	[DebuggerDisplay("ContentKey={ContentKey},ParentKey={ParentKey}")]
    public class NavigationItem
    {
        public NavigationItem()
        {
            // Lists start empty so HasSubItems works on a freshly created item.
            NewItems = new List<int>();
            SubItems = new List<int>();
        }

        [JsonProperty(PropertyName = "pi")]
        [Indexed]
        public string ParentKey { get; set; }

        [JsonProperty(PropertyName = "ci")]
        [Indexed]
        public string ContentKey { get; set; }

        [Ignore]
        [JsonProperty(PropertyName = "n")]
        public bool IsNew { get; set; }

        [Ignore]
        public bool HasSubItems => SubItems.Count > 0;

	    [Ignore]
        public virtual List<int> SubItems { get; set; }

	    [Ignore]
        public virtual List<int> NewItems { get; set; }
    }
}
