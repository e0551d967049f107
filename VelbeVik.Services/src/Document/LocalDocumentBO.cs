/*
 * Business-side form of a local document. It holds Gid as a Guid instead of text and adds file
 * data (change date, path, size and imported flag) that LocalDocument has no column for.
 */
using System;
using VelbeVik.Services.Base;

namespace VelbeVik.Services.Document
{
    public class LocalDocumentBO
    {
        public int Id { get; set; }

        public Guid Gid { get; set; }

        public int LocalIndex { get; set; }

        public string Name { get; set; }

        public string DravevioDocumentId { get; set; }

        public string DravevioDocumentPartId { get; set; }

        public bool IsCreatedByUser { get; set; }

        public long ChangedDate { get; set; }

        public string LocalPath { get; set; }

        public long Size { get; set; }

        public bool ImportedDocument { get; set; }

        public bool IsPersistent { get; set; }
    }
}
