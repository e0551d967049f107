/*
 * Handles a tap on a sticky header section. It guards against re-entry, toggles the section in the
 * view model's selection when multiselection is on, and then either animates to the section or
 * shows the second level. A busy flag on this object and on the navigator is set before any work
 * and cleared in finally, so taps made while a call is still running are ignored.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using VelbeVik.Utilities.Layout;
using VelbeVik.Base.GenericView;
using System.Collections.Generic;
using VelbeVik.Controls.StickyHeader;
using System.Linq;
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.Base.StickyHeaderBase
{
    /// <summary>
    /// Represents the generic base class of a generic <see cref="BindableContextBaseCustom{T}"/> that implements the <see cref="IStickyHeaderContainer"/> interface.
    /// </summary>
    /// <typeparam name="T">The generic type parameter.</typeparam>
    /// <seealso cref="BindableContextBaseCustom{T}"/>
    /// <seealso cref="IStickyHeaderContainer"/>
    public abstract partial class StickyHeaderBase<T> : BindableContextBaseCustom<T>, IStickyHeaderContainer where T : StickyHeaderViewModelBase
    {

        /// <summary>
        /// Applies the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <exception cref="TaskCanceledException">If the animation was cancelled</exception>
        public virtual async void Apply(object sender)
        {
            // Returns at once if an earlier call is still running, the navigator is busy, or the
            // navigator is not in the sticky header; no flags are touched on this path.
            if (_busy || _navigator.IsBusy || !_navigator.InStickyHeader)
            {
                return;
            }
            _busy = true;
            _navigator.SetIsBusy(true);
            try
            {

            Header.ForceSingleSection = false;

            var sectionSender = sender as StickyHeaderControl;
            // Other sender types, or a false _canExecute, skip selection but still reach the
            // rotation check and the finally block.
            if (sectionSender != null && _canExecute)
            {
                var added = false;
                var removed = false;
                await sectionSender.LayoutClick();
                if (Context.MultiselectionEnabled)
                {
                    var selected = Context.SelectedSections;
                    // Sections are matched by Guid. A tapped section not yet selected is added,
                    // otherwise it is removed; First throws if Context.Sections holds no section
                    // with that Guid.
                    if (!selected.Any(t => t.Guid == sectionSender.Guid))
                    {
                        added = true;
                        selected.Add(Context.Sections.First(t => t.Guid == sectionSender.Guid));

                        // The first selected section is not flagged here, because that case goes
                        // through the animation instead.
                        if (selected.Count != 1)
                        {
                            sectionSender.IsSelected = true;
                        }
                    }
                    else
                    {
                        removed = true;
                        selected.Remove(Context.Sections.First(t => t.Guid == sectionSender.Guid));

                        if (selected.Any())
                        {
                            sectionSender.IsSelected = false;
                        }
                    }

                    Context.SelectedSections = selected;

                    // Going from zero to one selection, or from one to zero, animates the section;
                    // any other change, such as adding a second, only shows the second level.
                    if ((selected.Count == 1 && added) || (selected.Count == 0 && removed))
                    {
                        await AnimateNewSection(sectionSender, true, true);
                    }
                    else
                    {
                        ContextShowSecondLevel(true, null);
                    }
                }
                else
                {
                    await AnimateNewSection(sectionSender, true, true);
                }
            }
            if (_refreshViewAfterRotation) //Gets executed if the user rotates the screen while there is a animation occurring
            {
                RefreshScrollAfterRotation();
                _refreshViewAfterRotation = false;
            }
            }
            finally
            {
            _busy = false;
            // Runs for every call that passed the guard, including calls that threw, so children
            // are laid out again at the full size.
            LayoutChildren(0, 0, Width, Height);
            _navigator.SetIsBusy(false);
            }
        }
    }
}
