/*
 * Lists the document files on disk as DocumentFile records. It merges user PDFs and imported files
 * with catalogue files from the offline folder. GetAll returns the local set first and the
 * catalogue set after it, and both are read eagerly into lists. Catalogue files carry their ids,
 * and optionally a change stamp, in dot-separated file-name segments. Local and imported files are
 * named by a GUID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.FileSystem;

namespace VelbeVik.Services.Document
{
    public class DocumentStorageService : IDocumentStorageService
    {
        private readonly IPathManager _pathManager;
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// Both collaborators are fetched from Resolver once, at construction, and every method
        /// reuses them.
        /// </summary>
        public DocumentStorageService()
        {
            _pathManager = Resolver.Resolve<IPathManager>();
            _fileSystem = Resolver.Resolve<IFileSystem>();
        }

        public IEnumerable<DocumentFile> GetAll()
        {
            return GetLocalDocumentFiles().Concat(GetDravevioDocumentFiles()).ToList();
        }

        public IEnumerable<DocumentFile> GetDravevioDocumentFiles()
        {
            var localDocumentService = Resolver.Resolve<ILocalDocumentService>();
            var path = _pathManager.GetOfflineDocumentsPath();

            return _fileSystem.Files(path).Select(filePath =>
                   {
                       // A name such as "a.b.123.pdf" becomes ["a", "b", "123"]. The first two
                       // segments are decoded into the document id and part id, a third segment is
                       // parsed as the change stamp, and missing segments leave the ids empty.
                       var fileSegments = Path.GetFileNameWithoutExtension(filePath).Split('.');
                       var fileSize = _fileSystem.GetFileSize(filePath);

                       var docId = fileSegments.Length > 0 ? localDocumentService.DecodeDravevioDocumentName(fileSegments[0]) : string.Empty;
                       var partId = fileSegments.Length > 1 ? localDocumentService.DecodeDravevioDocumentName(fileSegments[1]) : string.Empty;

                       // Without a third name segment, the change date falls back to the file's
                       // write time, read through ReadLastWriteTimeUtc.
                       var doc = new DocumentFile
                       {
                           DravevioDocumentId = docId,
                           DravevioDocumentPartId = partId,
                           ChangedDate = fileSegments.Length > 2 ? TryToParseLong(fileSegments[2]) : ReadLastWriteTimeUtc(filePath),
                           Path = filePath,
                           Size = fileSize
                       };
                       return doc;
                   }).ToList();
        }

        /// <summary>
        /// Returns 0 when the text is not a valid Int64, for example "abc" or a number above
        /// long.MaxValue, so a malformed stamp does not throw.
        /// </summary>
        private static long TryToParseLong(string str)
        {
            if (!long.TryParse(str, out long result))
            {
                return 0;
            }

            return result;
        }

        private long ReadLastWriteTimeUtc(string filePath)
        {
            // The UTC write time is moved back by 1000 days before its ticks are taken, so the
            // value is that many days earlier than the real write time.
            return _fileSystem.GetLastWriteTimeUtc(filePath).Subtract(TimeSpan.FromDays(1000.0)).Ticks;
        }

        public IEnumerable<DocumentFile> GetLocalDocumentFiles()
        {
            var userDocPath = _pathManager.GetLocalPdfPath();
            // Every file in this folder must be named by a GUID, because Guid.Parse throws
            // FormatException otherwise. The imported folder below instead skips files whose names
            // are not GUIDs.
            var files = _fileSystem.Files(userDocPath).Select(filePath =>
                new DocumentFile
                {
                    IsUserCreated = true,
                    Path = filePath,
                    Guid = Guid.Parse(Path.GetFileNameWithoutExtension(filePath)),
                    Size = _fileSystem.GetFileSize(filePath),
                    ChangedDate = _fileSystem.GetLastWriteTimeUtc(filePath).Ticks
                }).ToList();

            var importedDocPath = _pathManager.GetImportedDocumentsPath();
            // The imported folder is only read when it exists. Its entries are appended after the
            // user PDFs and are flagged IsImportedDocument.
            if (_fileSystem.DirectoryExists(importedDocPath))
            {
                var importedFiles = _fileSystem.Files(importedDocPath);
                foreach (var f in importedFiles)
                {
                    if (Guid.TryParse(Path.GetFileNameWithoutExtension(f), out Guid guidVal))
                    {
                        var doc = new DocumentFile
                        {
                            IsUserCreated = true,
                            Path = f,
                            Guid = guidVal,
                            Size = _fileSystem.GetFileSize(f),
                            ChangedDate = _fileSystem.GetLastWriteTimeUtc(f).Ticks,
                            IsImportedDocument = true
                        };
                        files.Add(doc);
                    }
                }
            }
            return files;
        }
    }
}
