/*
 * Holds a set of document ids marked as preselected for the documents manager.
 */
using System.Collections.Generic;

namespace VelbeVik.SubViews.DocumentsManager
{
    public class DocumentsManagerParameter
    {
        public IEnumerable<int> PreselectedDocumentIds
        {
            get;
            set;
        }
    }
}
