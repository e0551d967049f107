/*
 * Pairs a label text with the command its list button runs.
 */
using VelbeVik.Utilities;

namespace VelbeVik.Controls.PopoutMenu
{
    public class ContextListItem
    {
        public string Text { get; set; }
        public DelegateCommand Command { get; set; }
    }
}
