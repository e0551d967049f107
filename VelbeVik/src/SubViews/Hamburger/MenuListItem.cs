/*
 * Describes one menu entry: its label, command with parameter, normal and disabled icons, and a
 * new-content indicator.
 */
using System;
using VelbeVik.Services.Utilities;
using VelbeVik.Controls.ControlsBase;


namespace VelbeVik.SubViews.Hamburger
{
    public class MenuListItem
    {
        public string Text { get; set; }

        public DelegateCommand Command { get; set; }

        public object CommandParameter { get; set; }

        public ImageProxy Icon { get; set; }

        public ImageProxy DisabledIcon { get; set; }

        /// <summary>
        /// Defaults to false, so callers can invoke it without a null check.
        /// </summary>
        public Func<bool> IsNewContentAvailable { get; set; } = () => false;
    }
}
