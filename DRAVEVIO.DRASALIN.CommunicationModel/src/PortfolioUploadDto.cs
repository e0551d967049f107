/*
 * Carries a portfolio to upload with its name, string Gid, headline, flags, version, dates and
 * ContentItemDto entries.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class PortfolioUploadDto
    {
        public PortfolioUploadDto()
        {
            // PortfolioItem starts as an empty list, so items can be added at once, but the setter
            // can still replace it with null.
            PortfolioItem = new List<ContentItemDto>();
        }

        public string Name { get; set; }
        public bool IsPredefined { get; set; }
        public string Gid { get; set; }
        public string Headline { get; set; }
        public bool IsReadOnly { get; set; }
        public int VersionNumber { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsHidden { get; set; }
        public List<ContentItemDto> PortfolioItem { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
    }
}
