/*
 * Holds the ordered groups of a search result, each group with its items and type flags. Group add
 * methods ignore a null argument. Items resolve their title from whichever source object is set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelbeVik.Services.Search
{
    public class FullTextSearchResult
    {
        private readonly List<FullTextSearchResultGroup> _groups;

        public FullTextSearchResult()
        {
            _groups = new List<FullTextSearchResultGroup>();
        }

        /// <summary>
        /// Each access wraps the live list in a new read-only view rather than a copy, so groups
        /// added later also show through an earlier view.
        /// </summary>
        public IReadOnlyList<FullTextSearchResultGroup> Groups => new ReadOnlyCollection<FullTextSearchResultGroup>(_groups);

        public void AddGroup(FullTextSearchResultGroup group)
        {
            if (group == null) return;
            _groups.Add(group);
        }

        public void AddGroups(IEnumerable<FullTextSearchResultGroup> groups)
        {
            if (groups == null) return;
            // Only a null collection is ignored; null entries inside the collection are added as
            // they are.
            _groups.AddRange(groups);
        }
        public void InsertGroup(int index, FullTextSearchResultGroup group)
        {
            if (group == null) return;

            // An index at or past the end appends instead of throwing. For example, with 3 groups
            // and index 5, the group ends up at position 3. A negative index still reaches
            // List.Insert, which throws ArgumentOutOfRangeException.
            if (index >= _groups.Count)
            {
                _groups.Add(group);
            }
            else
            {
                _groups.Insert(index, group);
            }
        }
    }

    public class FullTextSearchResultGroup
    {
        public FullTextSearchResultGroup()
        {
            Items = new List<FullTextSearchResultItem>();
            // Each group gets a new Guid when it is constructed, and the Guid cannot be changed
            // afterwards.
            Guid = System.Guid.NewGuid();
        }

        public string Name { get; set; }

        public bool IsProductLike { get; set; }

        public bool IsProduct { get; set; }

        public bool IsTraining { get; set; }

        public int TotalCount { get; set; }

        public IList<FullTextSearchResultItem> Items { get; set; }

        /// <summary>
        /// IsEmpty is based on Items, not on TotalCount.
        /// </summary>
        public bool IsEmpty => Items.Any() == false;

        public System.Guid Guid { get; }
    }

    public class FullTextSearchResultItem
    {
        private string _title;

        public ContentItem.ContentItem Content { get; set; }

        public Document.DocumentItem Document { get; set; }

        public Training.TrainingItem Training { get; set; }


        public string Title
        {
            get
            {
                // Title is taken from Document first, then Content, then Training, and only then
                // from the value stored through the setter. While any of the three sources is set,
                // assigning Title has no visible effect.
                if (Document != null)
                {
                    return Document.Title;
                }

                if (Content != null)
                {
                    return Content.Title;
                }

                return Training != null
                    ? Training.Title
                    : _title;
            }
            set => _title = value;
        }

        public string ProductFamilyName { get; set; }
    }
}
