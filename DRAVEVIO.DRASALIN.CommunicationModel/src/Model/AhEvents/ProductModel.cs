/*
 * Promoted product entry for an event, holding a Guid Id, a string Cid, a title and a text.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.AhEvents
{
    [ExcludeFromCodeCoverage]
    public class ProductModel
    {
        public Guid Id { get; set; }

        public string Cid { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }
    }
}
