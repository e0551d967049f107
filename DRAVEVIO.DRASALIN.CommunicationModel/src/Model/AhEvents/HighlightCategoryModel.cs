/*
 * Groups highlights under a titled and subtitled category; AhEventModel holds a sequence of these,
 * each holding HighlightModel items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.AhEvents
{
    [ExcludeFromCodeCoverage]
    public class HighlightCategoryModel
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public IEnumerable<HighlightModel> Highlights { get; set; }
    }
}
