/*
 * Holds one product's Guid id, Cid, title and text as settable properties, with no behavior.
 */
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel.AhEvents
{
    public class ProductModel
    {
        public Guid Id { get; set; }
        public string Cid { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
