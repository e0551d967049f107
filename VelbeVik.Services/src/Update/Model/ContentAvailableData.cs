/*
 * Plain data holder pairing a content-update flag and an integer size with a sequence of document
 * updates.
 */
using System.Collections.Generic;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;

namespace VelbeVik.Services.Update.Model
{
    public class ContentAvailableData
    {
        public bool ContentUpdateAvailable { get; set; }

        public int ContentUpdateSize { get; set; }

        public IEnumerable<DocumentUpdate> DocumentUpdates { get; set; }
    }
}
