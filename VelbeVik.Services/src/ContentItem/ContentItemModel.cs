namespace VelbeVik.Services.ContentItem
{
    using System.Collections.Generic;
    using SQLite;

    /// <summary>
    /// This class acts as a barrier between ContentDataService and my Sqlite store. This allows me to operate an 
    /// easy to use API against a 3rd party service and convert it to a friendlier model for storage. 
    /// </summary>
    public class ContentItemModel : ContentItem
    {
        /// <summary>
        /// Ignored by SQLite, so benefits and features are never stored in the content table
        /// through this model.
        /// </summary>
        [Ignore]
        public IEnumerable<string> Benefits { get; set; }

        [Ignore]
        public IEnumerable<string> Features { get; set; }

        /// <summary>
        /// Copies only the stored columns into a plain ContentItem so the repository always writes
        /// the base type, never the derived model with its ignored lists.
        /// </summary>
        public ContentItem ConvertToContentItem()
        {
            return new ContentItem
            {
                Key = Key,
                Type = Type,
                ConnectImageId = ConnectImageId,
                Logo = Logo,
                Title = Title,
                TitlePinyin = TitlePinyin,
                Headline = Headline,
                ImageUrl = ImageUrl,
                Link1 = Link1,
                Link2 = Link2,
                Content = Content,
                New = New,
                ParentName = ParentName,
                IconImageId = IconImageId,
                BusinessStream = BusinessStream,
                HideEConfigure = HideEConfigure,
                IsInternal = IsInternal
            };
        }
    }
}
