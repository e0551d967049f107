/*
 * Observable model of one PDF page. Id, Gid, DocumentGid and PageNumber are assigned through
 * ObservableObject's SetProperty. Attached, Selected, PageNumberForDisplay and ImagePath instead
 * raise their own typed events, each carrying the new value. Those typed events fire before the
 * backing field changes, so a handler that reads the property still sees the old value.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Utilities;

namespace VelbeVik.Services.Pdf
{
    public class PdfPageNO : ObservableObject
    {
        private bool _attached;
        private int _id;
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
            get { return _attached; }
            set
            {
                // Fires only on a real change and only when a handler is subscribed; the field is
                // updated either way.
                if (_attached != value && AttachedChanged != null)
                    AttachedChanged(this, value);

                _attached = value;
            }
        }
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public Guid Gid
        {
            get { return _gid; }
            set { SetProperty(ref _gid, value); }
        }

        public Guid DocumentGid
        {
            get { return _documentGid; }
            set { SetProperty(ref _documentGid, value); }
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                // Setting Selected to its current value raises nothing.
                if(_selected != value && SelectedChanged != null)
                    SelectedChanged(this, value);

                _selected = value;
            }
        }

        public int PageNumber
        {
            get { return _pageNumber; }
            set { SetProperty(ref _pageNumber, value); }
        }

        public int PageNumberForDisplay
        {
            get { return _pageNumberForDisplay; }
            set
            {
                // As with the other custom setters, assigning the current value raises no event.
                if (_pageNumberForDisplay != value && PageNumberForDisplayChanged != null)
                    PageNumberForDisplayChanged(this, value);

                _pageNumberForDisplay = value;
            }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                // Strings compare by value here, so reassigning an equal path raises no event.
                if (_imagePath != value && ImagePathChanged != null)
                    ImagePathChanged(this, value);

                _imagePath = value;
            }
        }
    }
}
