/*
 * Two boolean flags plus a list of document items. The list is null until it is assigned.
 */
using System.Collections.Generic;
using VelbeVik.Services.Document;

namespace VelbeVik.Services.Update.Model
{
    public class PartialUpdateConfig
    {
        public bool UpdateContent { get; set; }

        public bool UpdateDocuments { get; set; }

        public List<DocumentItem> DocumentsForUpdate { get; set; }
    }
}
