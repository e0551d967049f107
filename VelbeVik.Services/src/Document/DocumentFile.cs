/*
 * Plain data holder for one document file: its DRAVEVIO ids, change stamp as a long, guid, path,
 * size and origin flags.
 */
using System;

namespace VelbeVik.Services.Document
{
	public class DocumentFile
	{
		public string DravevioDocumentId { get; set; }

		public string DravevioDocumentPartId { get; set; }

		public long ChangedDate { get; set; }

		public Guid Guid { get; set; }

		public bool IsUserCreated { get; set; }

		public string Path { get; set; }

		public long Size { get; set; }

		public bool IsImportedDocument { get; set; }
	}
}
