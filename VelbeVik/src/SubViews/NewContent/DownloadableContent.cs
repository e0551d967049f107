/*
 * Holds one offered update entry, either the content package or a document, with its size for
 * totals and the selection state shown in the list.
 */
using VelbeVik.Services.Document;
using VelbeVik.Services.Utilities;
using System;

namespace VelbeVik.SubViews.NewContent
{
    public class DownloadableContent
    {
        public DelegateCommand SelectionCommand { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DocumentItem DocumentForUpdate { get; set; }
        public long Size { get; set; }
        public bool Selected { get; set; }
        public DateTime Date { get; set; }
    }
}
