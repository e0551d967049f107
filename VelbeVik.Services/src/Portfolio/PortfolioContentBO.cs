using System;
using System.Diagnostics;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;
using VelbeVik.Services.Base;
using VelbeVik.Services.Document;
using Newtonsoft.Json;

namespace VelbeVik.Services.Portfolio
{
    /// <summary>
    /// Item in portfolio for business exchange
    /// </summary>
    [DebuggerDisplay("BO {PortfolioGid}:{ContentKey} {Name} @ {SortOrder}")]
    public class PortfolioContentBO : IMySelectionFilterItem, ISelectable<PortfolioContentBO>, ISelectable
    {
        /// <summary>
        /// Kind comes from the name alone, and only the exact names "KeyDocuments" and "Favorites"
        /// match; any other name, including null, gives None.
        /// </summary>
        public PortfolioContentBO(string name, string contentKey)
        {
            this.Name = name;
            this.ContentKey = contentKey;
            this.ModelType = typeof(PortfolioContentBO);

            switch (name)
            {
                case "KeyDocuments":
                    this.Kind = PortfolioKind.KeyDocuments;
                    break;
                case "Favorites":
                    this.Kind = PortfolioKind.Favorites;
                    break;
                default:
                    this.Kind = PortfolioKind.None;
                    break;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PortfolioContentBO"/> class.
        /// </summary>
        public PortfolioContentBO()
        {
            this.ModelType = typeof(PortfolioContentBO);
        }

        /// <summary>
        /// Nullable Id
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the container type.
        /// </summary>
        /// <value>
        /// The container type.
        /// </value>
        [JsonIgnore]
        DRAVEVIO.DRASALIN.CommunicationModel.Enum.PortfolioContainerType IMySelectionFilterItem.Type { get; set; }

        /// <summary>
        /// Gets the model type.
        /// </summary>
        /// <value>
        /// The model type.
        /// </value>
        [JsonIgnore]
        public Type ModelType { get; }

        /// <summary>
        /// Gets or sets the secondary line of text.
        /// </summary>
        /// <value>
        /// The secondary line of text.
        /// </value>
        public string Subtext { get; set; }

        /// <summary>
        /// Gets or sets the portfolio gid.
        /// </summary>
        /// <value>
        /// The portfolio gid.
        /// </value>
        public Guid PortfolioGid { get; set; }

        /// <summary>
        /// Type of the PortfolioContent
        /// </summary>
        /// <value>
        /// The portfolio content type.
        /// </value>
        public LinkedItemType Type { get; set; }

        /// <summary>
        /// Gets or sets wheter the LinkedItemType requires Doc ID conversion before external action.
        /// </summary>
        /// <value>
        ///   <c>true</c> if uses doc number; otherwise, <c>false</c>.
        /// </value>
        public bool IsDocument { get; set; }

        /// <summary>
        /// Gids are used for indentification in Portfolio and PortfolioConent,
        /// Ids should considered as references.
        /// </summary>
        [JsonIgnore]
        public Guid Gid { get; set; }

        /// <summary>
        /// Useful for retrieving predefined Power Picker portfolios
        /// that have string Gid instead of Guid
        /// </summary>
        public bool IsPredefined { get; set; }

        /// <summary>
        /// Gets or sets wheter the LinkedItemType is supported in offline mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if supported in offline mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsOfflineAvailable { get; set; }

        /// <summary>
        /// Gets or sets wheter the Portfolio is created by user
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is user created; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool IsUserCreated
        {
            get
            {
                // The content key is a user-created item only when it parses as a Guid; predefined
                // items use non-Guid keys, and a null key gives false.
                Guid contentKeyAsGuid;
                return Guid.TryParse(this.ContentKey, out contentKeyAsGuid);
            }
        }

        /// <summary>
        /// Gets whether the LinkedItemType is Folder.
        /// </summary>   
        [JsonIgnore]
        public bool IsFolder => this.Type == LinkedItemType.Folder;

        /// <summary>
        /// Gets or sets the portfolio kind that the portfolio content belongs to.
        /// </summary>
        public PortfolioKind Kind { get; set; }

        /// <summary>
        /// Gets or sets the type of the content.
        /// </summary>
        /// <value>
        /// The type of the content.
        /// </value>
        public ContentType ContentType { get; set; }

        /// <summary>
        /// Gets or sets the key of the content in the OfflineData table (for checking an opening stored offline data)
        /// </summary>
        /// <value>
        /// The content key.
        /// </value>
        public string ContentKey { get; set; }

        /// <summary>
        /// Gets or sets the dravevio document part ID.
        /// </summary>
        /// <value>
        /// The dravevio document part ID.
        /// </value>
        public string DravevioDocumentPartId { get; set; }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>
        /// The sort order.
        /// </value>
        public int SortOrder { get; set; }

        /// <summary>
        /// Gets or sets if the item is internal
        /// </summary>
        public bool IsInternal { get; set; }

        /// <summary>
        /// Gets or sets if the item is updated to newer version
        /// </summary>
        public bool IsUpdated { get; set; }

        /// <summary>
        /// Gets or sets if the item is unavailable offline
        /// </summary>
        public bool IsUnavailable { get; set; }

        /// <summary>
        /// Gets the URL.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets the GUid of the parent for use in linking into the same portfolio
        /// </summary>
        public Guid ParentGuid { get; set; }

        /// <summary>
        /// Gets the document category.
        /// </summary>
        /// <value>
        /// The document category.
        /// </value>
        public DocumentCategory DocumentCategory { get; set; }

        /// <summary>
        /// Gets or sets the file extension.
        /// </summary>
        /// <value>
        /// The file extension.
        /// </value>
        public string FileExtension { get; set; }

        /// <summary>
        /// Gets or sets the AccessLevel.
        /// </summary>
        public int AccessLevel { get; set; }

        /// <summary>
        /// Gets whether item is internal
        /// </summary>
        public bool AccessLevelIsInternal => (this.AccessLevel & 1) != 0;

        /// <summary>
        /// Gets whether item is private
        /// </summary>
        public bool AccessLevelIsPrivate => (this.AccessLevel & 2) != 0;

        /// <summary>
        /// Date created.
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Date modified.
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// Gets or sets whether the Portfolio Item should be visible in the Favorite Banner for non-Logged users
        /// </summary>
        /// <value>
        ///   <c>true</c> if should be visible for non-logged users; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleInFavoritesForNonLogged { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="contentKey"></param>
        /// <param name="type"></param>
        /// <param name="isDocument"></param>
        /// <param name="isPredefined"></param>
        /// <param name="kind"></param>
        /// <param name="contentType"></param>
        /// <param name="isInternal"></param>
        /// <param name="dravevioDocumentPartId"></param>
        public PortfolioContentBO(int? id, string name, string contentKey, LinkedItemType type, bool isDocument = false, bool isPredefined = false, PortfolioKind kind = PortfolioKind.None, ContentType contentType = ContentType.Unspecified, bool isInternal = false, string dravevioDocumentPartId = null)
            : this(name, contentKey)
        {
            this.Id = id;
            this.Type = type;
            this.IsDocument = isDocument;
            this.IsPredefined = isPredefined;
            this.ContentType = contentType;
            this.IsInternal = isInternal;
            // A Kind derived from the name wins over the kind argument, so "Favorites" stays
            // Favorites even when KeyDocuments is passed.
            if (this.Kind == PortfolioKind.None)
                this.Kind = kind;
            this.DravevioDocumentPartId = dravevioDocumentPartId;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="contentKey"></param>
        /// <param name="isPredefined"></param>
        public PortfolioContentBO(string name, string contentKey, bool isPredefined) : this(name, contentKey)
        {
            this.IsPredefined = isPredefined;
            // ModelType has already been set by the chained constructor, so this line sets it
            // again to the same value.
            this.ModelType = typeof(PortfolioContentBO);
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <returns></returns>
        public string GetDisplayName()
        {
            return Name;
        }

        /// <summary>
        /// Selects the value.
        /// </summary>
        /// <returns></returns>
        public PortfolioContentBO SelectValue()
        {
            return this;
        }

        /// <summary>
        /// Returns Name so list controls and bindings show the item's name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
