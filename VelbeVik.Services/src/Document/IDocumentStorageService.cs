namespace VelbeVik.Services.Document
{
    using System.Collections.Generic;

    /// <summary>
    /// Lists stored document files, split into user-imported local files and DRAVEVIO documents.
    /// </summary>
    public interface IDocumentStorageService
    {
        IEnumerable<DocumentFile> GetAll();
        IEnumerable<DocumentFile> GetLocalDocumentFiles();
        IEnumerable<DocumentFile> GetDravevioDocumentFiles();
    }
}
