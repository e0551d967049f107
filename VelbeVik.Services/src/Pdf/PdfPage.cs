/*
 * Holds the observable state of one PDF page image. Gid, DocumentGid and PageNumber notify through
 * ObservableObject's SetProperty. Attached, Selected, PageNumberForDisplay and ImagePath raise
 * their own typed events instead. Those events fire before the field is written, so a handler
 * reading the property still sees the old value and gets the new one only from the event argument.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Utilities;

namespace VelbeVik.Services.Pdf
{
    public class PdfPage : ObservableObject
    {
        private bool _attached;
        private Guid _gid;
        private Guid _documentGid;
        private bool _selected;
        private int _pageNumber;
        private int _pageNumberForDisplay;
        private string _imagePath;

        public event EventHandler<bool> AttachedChanged;
        public event EventHandler<string> ImagePathChanged;
        public event EventHandler<bool> SelectedChanged;
        public event EventHandler<int> PageNumberForDisplayChanged;

        public bool Attached
        {
            get => _attached;
            set
            {
                // The event fires only when the value really changes. Assigning the same value
                // rewrites the field silently.
                if (_attached != value)
                    AttachedChanged?.Invoke(this, value);
                _attached = value;
            }
        }

        public Guid Gid
        {
            get => _gid;
            set => SetProperty(ref _gid, value);
        }

        public Guid DocumentGid
        {
            get => _documentGid;
            set => SetProperty(ref _documentGid, value);
        }

        public bool Selected
        {
            get => _selected;
            set
            {
                // Handlers run while Selected still returns the previous state.
                if (_selected != value)
                    SelectedChanged?.Invoke(this, value);
                _selected = value;
            }
        }

        public int PageNumber
        {
            get => _pageNumber;
            set => SetProperty(ref _pageNumber, value);
        }

        public int PageNumberForDisplay
        {
            get => _pageNumberForDisplay;
            set
            {
                // Setting 3 twice raises PageNumberForDisplayChanged once, with 3.
                if (_pageNumberForDisplay != value)
                    PageNumberForDisplayChanged?.Invoke(this, value);
                _pageNumberForDisplay = value;
            }
        }

        public string ImagePath
        {
            get => _imagePath;
            set
            {
                // String != compares by content, so an equal path held in a different string
                // instance raises nothing.
                if (_imagePath != value)
                    ImagePathChanged?.Invoke(this, value);
                _imagePath = value;
            }
        }
    }
}
