/*
 * Node of the in-memory navigation tree, copied from a content item and linked to its parent and
 * children. The two constructors differ: only the parameterless one subscribes to SubItems
 * changes, so that adding or removing children sets or clears their Parent automatically. The
 * content constructor copies the given children without touching their Parent, leaving that to
 * callers. Title doubles as Name and display name, and ContentKey is the selectable value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using VelbeVik.Services.Base;
using VelbeVik.Services.ContentItem;

namespace VelbeVik.Services.Navigation
{
    public class NavigationElement : ISelectable<string>
    {
        public string Title { get; set; }

        /// <summary>
        /// The element's title; sticky-header sections are matched by it.
        /// </summary>
        public string Name => Title;
        public string SubTitle { get; set; }
        public string Description { get; set; }
        public string ContentKey { get; set; }
        public ContentItem.ContentItem ContentItem { get; set; }
        public string ImageUrl { get; set; }
        public NavigationElement Parent { get; set; }
        public string ContentLink { get; set; }
        public string ContentLink2 { get; set; }
        public bool New { get; set; }
        /// <summary>
        /// Both paths are set only by the content constructor; the parameterless one leaves them
        /// null.
        /// </summary>
        public string ImageLocalPath { get; private set; }
        public string LogoPath { get; private set; }
        public System.Type ViewType { get; set; }

        public ObservableCollection<NavigationElement> SubItems { get; private set; }

        public NavigationElement()
        {
            SubItems = new ObservableCollection<NavigationElement>();
            SubItems.CollectionChanged += SubItems_CollectionChanged;
        }

        /// <summary>
        /// content must be non-null, since its members are read immediately.
        /// </summary>
        public NavigationElement(ContentItem.ContentItem content, IEnumerable<NavigationElement> subItems = null, string imageLocalPath = null, string logoPath = null, NavigationElement parent = null)
        {
            ContentItem = content;
            ImageLocalPath = imageLocalPath;
            LogoPath = logoPath;
            this.ContentKey = content.Key;
            this.Title = content.Title;
            this.SubTitle = content.Headline;
            this.ImageUrl = content.ImageUrl;
            this.Description = content.Description;
            this.ContentLink = content.Link1;
            this.ContentLink2 = content.Link2;
            New = content.New;
            this.Parent = parent;

            // Children are copied into a new collection with no handler attached, so later Add
            // calls don't set Parent.
            this.SubItems = subItems != null ? new ObservableCollection<NavigationElement>(subItems) : new ObservableCollection<NavigationElement>();
        }

        private void SubItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (NavigationElement item in e.NewItems)
                {
                    item.Parent = this;
                }
            }

            // Clear raises a Reset event with no OldItems, so children removed by Clear keep their
            // Parent.
            if (e.OldItems != null)
            {
                foreach (NavigationElement item in e.OldItems)
                    item.Parent = null;
            }
        }

        public string GetDisplayName()
        {
            return Title;
        }

        public string SelectValue()
        {
            return ContentKey;
        }
    }
}
