/*
 * One entry of a popout list, holding its display text and its bound command.
 */
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Controls.PopOutMenu
{
    public class ContextListItem
    {
        public string Text { get; set; }
        public DelegateCommand Command { get; set; }
    }
}
