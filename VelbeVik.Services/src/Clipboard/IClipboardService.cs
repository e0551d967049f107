/*
 * Places one object or a sequence of objects on the clipboard, clears it, and reads the entries
 * back as ClipboardService.ClipboardContent items.
 */
namespace VelbeVik.Services.Clipboard
{
    using System.Collections.Generic;

    public interface IClipboardService
    {
        void SetClipboardContent(object content);
        void SetClipboardContent(IEnumerable<object> contents);
        void ClearClipboardContent();
        IEnumerable<ClipboardService.ClipboardContent> GetClipboardContent();
    }
}
