/*
 * Holds one top bar entry: its item type, the icon style to draw and the command it runs.
 */
using VelbeVik.Services.Utilities;

namespace VelbeVik.Controls.TopBar
{
    public class TopBarContent
    {
        public TopBarItemType ItemType { get; set; }
        public IconStyle Style { get; set; }
        public DelegateCommand Command { get; set; }
    }
}
