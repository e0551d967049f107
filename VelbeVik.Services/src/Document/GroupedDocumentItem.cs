/*
 * Groups documents under a header for even/odd styled lists, exposing the header as the display
 * name and the list as the selected value. A group is always read-only and has an empty subtitle.
 */
using System.Collections.Generic;
using VelbeVik.Services.Base;

namespace VelbeVik.Services.Document
{
    public class GroupedDocumentItem : IEvenOddListElement
    {
        public string Header { get; private set; }

        public bool IsEven { get; set; }

        public List<DocumentItem> DocumentItems { get; private set; }

        public GroupedDocumentItem(List<DocumentItem> documentItems, string header)
        {
            // The list is kept by reference, so later changes the caller makes to it show through
            // DocumentItems and SelectValue.
            DocumentItems = documentItems;
            Header = header;
        }

        public string GetDisplayName()
        {
            return Header;
        }

        public List<DocumentItem> SelectValue()
        {
            return DocumentItems;
        }

        public bool IsReadOnly()
        {
            return true;
        }

        public string GetSubTitle()
        {
            return string.Empty;
        }
    }
}
