/*
 * Holds what a ShortcutsButton reads on binding: its title, icon, a navigation key that becomes
 * its automation id, and a new-content predicate checked on every draw.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Navigation;
using System;

namespace VelbeVik.Controls.Dashboard
{
    public class ShortcutsButtonItem : BaseStackButtonItem
    {
        /// <summary>
        /// The button overwrites this icon's Scale when bound, so sharing one instance between
        /// buttons shares that scale.
        /// </summary>
        public ImageProxy Icon { get; set; }

        public NavigationTypeKey NavigationKey { get; set; }

        public Object NavigationParameter { get; set; }

        public string NavigationUrl { get; set; }


        /// <summary>
        /// Defaults to never showing the new-content dot.
        /// </summary>
        public Func<bool> IsNewContentAvailable { get; set; } = () => { return false; };
    }


}
