namespace VelbeVik.Services.Clipboard
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using DRAVEVIO.DRASALIN.Common.Enums;
    using VelbeVik.Services.BusinessStream;
    using Newtonsoft.Json;

    /// <summary>
    /// In-memory clipboard that becomes invalid once the business stream changes after the last
    /// copy.
    /// </summary>
    public class ClipboardService : IClipboardService
    {
        /// <summary>
        /// Gets or sets the current business stream that's being used.
        /// This is used to detect if a user has changed business streams since
        /// their last copy.
        /// </summary>
        private BusinessStream _clipboardBusinessStream;

        /// <summary>
        /// Gets or sets the service for retrieving bsuiness streams.
        /// </summary>
        private readonly IBusinessStreamService _businessStreamService;

        private readonly List<ClipboardContent> _items;

        /// <summary>
        /// Initializes a new instance of the ClipboardService class.
        /// </summary>
        public ClipboardService(IBusinessStreamService businessStreamService)
        {
            _businessStreamService = businessStreamService;
            _items = new List<ClipboardContent>();
        }

        /// <summary>
        /// Sets one content item to the clipboard.
        /// </summary>
        /// <param name="content">The content to store.</param>
        public void SetClipboardContent(object content)
        {
            if (content == null)
            {
                return;
            }

            SetClipboardContent(new[] { content });
        }

        /// <summary>
        /// Sets multiple content items to the clipboard.
        /// </summary>
        /// <param name="contents">The content to store.</param>
        public void SetClipboardContent(IEnumerable<object> contents)
        {
            if (contents == null)
            {
                return;
            }

            // A new copy always replaces the previous contents; null entries are dropped.
            _items.Clear();
            // Each item is kept as JSON plus its runtime type so it can be deserialised back to
            // that type later.
            _items.AddRange(contents.Where(x => x != null).Select(x => new ClipboardContent
            {
                Content =  JsonConvert.SerializeObject(x),
                Type = x.GetType(),
            }));
            // Records the stream at copy time so later reads can detect a switch.
            _clipboardBusinessStream = _businessStreamService.CurrentBusinessStream;
        }

        /// <summary>
        /// Clears the current clipboard contents.
        /// </summary>
        public void ClearClipboardContent()
        {
            _items.Clear();
        }

        /// <summary>
        /// Retrieves the contents in the clipboard.
        /// </summary>
        /// <returns>A collection of JSON serialized objects of the clipboard contents.If no items are present, this will be an empty collection.</returns>
        public IEnumerable<ClipboardContent> GetClipboardContent()
        {
            // The list is created in the constructor, so this branch is defensive only.
            if (_items == null)
            {
                return new ClipboardContent[0];
            }

            // This is a reference comparison unless BusinessStream overrides equality.
            if (_clipboardBusinessStream == _businessStreamService.CurrentBusinessStream)
            {
                // The read-only wrapper is a view over the live list, so a later copy changes what
                // the caller sees.
                return new ReadOnlyCollection<ClipboardContent>(_items);
            }
            else
            {
                // A business stream change empties the clipboard, so the caller receives an empty
                // collection.
                ClearClipboardContent();
                return new ReadOnlyCollection<ClipboardContent>(_items);
            }
        }

        public class ClipboardContent
        {
            public Type Type { get; set; }
            public string Content { get; set; }
        }
    }
}
