/*
 * Describes a portfolio container as a selection filter entry, implementing
 * IMySelectionFilterItemDto with Gid, name, type and predefined flag beside dates, content keys
 * and availability flags.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using Newtonsoft.Json;
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class PortfolioContainerDto : IMySelectionFilterItemDto
    {
       
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public string Headline { get; set; }
        public int Depth { get; set; }
        public bool IsInternal { get; set; }
        public Guid PortfolioGid { get; set; }
        public bool IsDocument { get; set; }
        public string ContentKey { get; set; }
        public string DravevioDocumentPartId { get; set; }
        public LinkedItemType LinkedItemType { get; set; }
        public ContentType ContentType { get; set; }
        public bool IsOfflineAvailable { get; set; }
        public Guid Gid { get; set; }
        public string Name { get; set; }
        public PortfolioContainerType Type { get; set; }
        /// <summary>
        /// JsonIgnore keeps ModelType out of Newtonsoft.Json serialization; because it is get-only,
        /// it is set only in the constructor.
        /// </summary>
        [JsonIgnore]
        public Type ModelType { get; }

        public PortfolioContainerDto()
        {
            // ModelType reports this class even for a subclass instance, since typeof is fixed at
            // compile time.
            this.ModelType = typeof(PortfolioContainerDto);
        }

        public bool IsPredefined { get; set; }
    }
}
