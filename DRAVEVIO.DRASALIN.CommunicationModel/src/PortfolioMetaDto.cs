/*
 * Carries a portfolio's metadata: identity, name, version number, visibility and deletion flags,
 * owner user id, kind and access level. AccessLevel is a bit field that two derived properties
 * read.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class PortfolioMetaDto
    {
        public int Id { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public string Name { get; set; }
        public bool IsPredefined { get; set; }
        public Guid Gid { get; set; }
        public string Headline { get; set; }
        public bool IsReadOnly { get; set; }
        public int VersionNumber { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsHidden { get; set; }
        public int? UserId { get; set; }
        public int DirtyFlag { get; set; }
        public PortfolioKind Kind { get; set; }
        public bool IsInternal { get; set; }
        public int AccessLevel { get; set; }

        public bool AccessLevelIsInternal
        {
            get
            {
                // Bit 0 marks internal, so AccessLevel 3 sets both this property and
                // AccessLevelIsPrivate, while 2 sets only private.
                return (AccessLevel & 1) != 0;
            }
        }

        public bool AccessLevelIsPrivate
        {
            get
            {
                // Bit 1 marks private, and it is independent of the separate IsInternal property.
                return (AccessLevel & 2) != 0;
            }
        }
    }
}
