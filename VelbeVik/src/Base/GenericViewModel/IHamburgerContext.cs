using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Base.GenericViewModel
{
    /// <summary>
    /// Contains methods which are used by Hamburger's View and <see langword="Sections"/> data model. Thanks to this interface the code is decoupled.
    /// </summary>
    public interface IHamburgerContext
    {
        /// <summary>
        /// Fires when one of the commands is executed (on tap).
        /// </summary>
        event EventHandler<Task> OnCommandExecuted;
        /// <summary>
        /// Fires when sections list changes.
        /// </summary>
        event EventHandler SectionsChanged;
        /// <summary>
        /// Sections of the Hamburger's menu
        /// </summary>
        IEnumerable<MenuSection> Sections { get; }
    }
}
