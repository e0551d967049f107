/*
 * Animates the sticky header's section navigation. It handles three moves: going down a level when
 * a selected subsection is tapped, going back to the top-level sections, and selecting a section.
 * Each animation gathers LayoutTo tasks that share _rollAnimLength and _cancellationTokenSource,
 * awaits them together with Task.WhenAll, and then prunes Header.Children and
 * Header.SelectedSubSections. While the animation runs, Header.AnimatingNewSection is set to true,
 * and it is cleared after the final full-height Header.Layout. SectionClicked is the entry point
 * for section taps; it serialises work through _busy and the navigator's busy flag.
 */
using VelbeVik.Controls;
using VelbeVik.Navigator;
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LayoutHelper = VelbeVik.Utilities.Layout.LayoutHelper;
using VelbeVik.Utilities;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.StickyHeader;
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.Base.StickyHeaderBase
{
    public abstract partial class StickyHeaderBase<T> : BindableContextBaseCustom<T>, IStickyHeaderContainer where T : StickyHeaderViewModelBase
    {
        /// <summary>
        /// Truncates the selected-subsection trail at the tapped sender and slides in the sender's
        /// own subsections from the left. The subsections that were showing slide off to the right.
        /// The method does nothing when Header.SelectedSubSections is empty.
        /// </summary>
        private async Task AnimateNavigationLevelDown(SubSectionStickyHeaderControl sender)
        {
            var list = new List<Task>();

            if (Header.SelectedSubSections.Count > 0)
            {
                var selectedButton = Header.SelectedSubSections.FirstOrDefault(elem => elem == sender);
                var indexOfSender = Header.SelectedSubSections.IndexOf(selectedButton);
                sender.Selected = true;

                // Counts the entries after the sender, which are the ones to drop. For example,
                // with 4 selected and the sender at index 1, this is 4 - 2 = 2.
                var countOfElementsToRemove = Header.SelectedSubSections.Count - (indexOfSender + 1);

                var currentHeaderWidth = _lastSelectedHeader.Width;

                // Shares the width left of the header equally among the entries that will remain.
                // With Width 800, a header 200 wide and 2 remaining entries, each gets (800 - 200)
                // / 2 = 300.
                double newSelectedSubSectionWidth = (Width - currentHeaderWidth) / (Header.SelectedSubSections.Count - countOfElementsToRemove);

                Header.Layout(new Rectangle(Header.X, 0, Width, Header.ControlOneRowMaxHeight), SafeArea);
                Header.AnimatingNewSection = true;

                foreach (var subSectionControl in Header.SelectedSubSections)
                {
                    subSectionControl.Layout(new Rectangle(subSectionControl.X, 0, subSectionControl.Width, Header.ControlOneRowMaxHeight));

                    // This index is the sender's own position, so the spacing widens the sender.
                    // Because newSelectedSubSectionWidth is not reset, every later entry (the ones
                    // about to be removed) keeps the wider value too.
                    if (Header.SelectedSubSections.IndexOf(subSectionControl) == Header.SelectedSubSections.Count - (countOfElementsToRemove + 1))
                    {
                        newSelectedSubSectionWidth += AppConstants.StickyHeaderSpacing;
                    }
                    list.Add(LayoutHelper.LayoutTo(subSectionControl, GetBounds(currentHeaderWidth, 0, newSelectedSubSectionWidth, Header.ControlOneRowMaxHeight), _rollAnimLength, Easing.CubicInOut,
                        _cancellationTokenSource.Token));
                    // Advances the x position so the entries line up left to right, starting at
                    // the header's right edge.
                    currentHeaderWidth += newSelectedSubSectionWidth;
                }

                var subSections = selectedButton?.Section.SubSections;
                var newSubSections = new List<SubSectionStickyHeaderControl>();

                // Clears the selection when the current row holds a single subsection.
                if (Header.SubSections.Count == 1)
                {
                    Header.SubSections[0].Selected = false;
                }

                if (subSections != null)
                {
                    foreach (var subSection in subSections)
                    {
                        subSection.Selected = false;
                        newSubSections.Add(subSection.ToControl(true));
                    }
                    _heightOfHeader = Header.ControlOneRowMaxHeight;

                    if (newSubSections.Count > 0)
                    {
                        // Places the new controls one full width to the left (x = -Width), off
                        // screen, so the slide below can move them in.
                        AddSubSectionSections(newSubSections, -(int)Width, true);
                    }

                    // Moves every control in Header.SubSections right by Width. The new ones land
                    // at their target positions and the old ones leave the screen.
                    list.AddRange(Header.SubSections.Select(subSectionStickyHeaderControl =>
                        LayoutHelper.LayoutTo(subSectionStickyHeaderControl, new Rectangle(subSectionStickyHeaderControl.X + Width, subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width, subSectionStickyHeaderControl.Height), _rollAnimLength,
                            Easing.CubicInOut, _cancellationTokenSource.Token)));

                    list.Add(LayoutHelper.LayoutTo(Header.ShadowFrame, new Rectangle(Header.ShadowFrame.X + Width, Header.ShadowFrame.Y, Header.ShadowFrame.Width, Header.ShadowFrame.Height), _rollAnimLength,
                        Easing.CubicInOut, _cancellationTokenSource.Token));

                    list.Add(LayoutHelper.LayoutTo(Header.TempShadowFrame, new Rectangle(Header.TempShadowFrame.X + Width, Header.TempShadowFrame.Y, Header.TempShadowFrame.Width, Header.TempShadowFrame.Height), _rollAnimLength,
                        Easing.CubicInOut, _cancellationTokenSource.Token));

                    // Content is pushed down only by the one-row minimum height, because the
                    // header collapses to a single row at this level.
                    var bufferHeight = Header.ControlOneRowMinHeight;

                    list.Add(LayoutHelper.LayoutTo(_content, GetBounds(_content.X, bufferHeight, _content.Width, Height - bufferHeight), _rollAnimLength,
                        Easing.CubicInOut, _cancellationTokenSource.Token));

                    // Only this branch awaits the collected tasks. When the section has no
                    // SubSections, the tasks started above are not awaited here.
                    await Task.WhenAll(list);
                }
                if (indexOfSender < Header.SelectedSubSections.Count - 1)
                {
                    // Removes from the tail, so that each step removes the current last entry,
                    // both from the visual children and from the list.
                    for (var i = 0; i < countOfElementsToRemove; i++)
                    {
                        Header.Children.Remove(Header.SelectedSubSections.ElementAt(Header.SelectedSubSections.Count - 1));
                        Header.SelectedSubSections.RemoveAt(Header.SelectedSubSections.Count - 1);
                    }
                }
                if (Header.SelectedSubSections.Count > 0)
                {
                    _lastSelectedSubSection = Header.SelectedSubSections.Last();
                }
                var allSubSections = Header.SubSections.ToList();
                // Treats all but the last newSubSections.Count entries of Header.SubSections as
                // the old row. Of those, it removes the ones not marked Selected. It walks
                // backwards over a snapshot so that removing from Children doesn't disturb the
                // index.
                for (var i = allSubSections.Count - newSubSections.Count - 1; i > -1; i--)
                {
                    if (!allSubSections[i].Selected)
                    {
                        Header.Children.Remove(allSubSections[i]);
                    }
                }
                _isSubSectionsHidden = false;
                Header.LastSubSectionsHeight = 0;
                // Restores the header to full height plus its subsection row once the transition
                // is over.
                Header.Layout(new Rectangle(0, 0, Width, Header.ControlMaxHeight + Header.SubSectionsHeight), SafeArea);
                Header.AnimatingNewSection = false;
            }
        }

        /// <summary>
        /// Inserts each control returned by Header.GetSubSectionsBounds at child index 2 and wires
        /// its click to SubSectionClicked. The width argument is the horizontal offset passed
        /// through as the x start: -Width builds the row off screen to the left.
        /// </summary>
        private void AddSubSectionSections(IReadOnlyList<SubSectionStickyHeaderControl> newSubSections, int width, bool includeHeaderY = true)
        {
            foreach (var sub in Header.GetSubSectionsBounds(newSubSections, SubSectionHeight, true, width))
            {              
                Header.Children.Insert(2, sub.Item1);
                sub.Item1.ClickEvent += async (sender, args) =>
                {
                    await SubSectionClicked(sender, true);
                };

                // Subtracts Header.Y so that bounds computed in page coordinates become relative
                // to the header.
                var positionDiff = includeHeaderY ? Header.Y : 0;
                var bounds = new Rectangle(sub.Item2.X, sub.Item2.Y - positionDiff, sub.Item2.Width, sub.Item2.Height);

                sub.Item1.Layout(bounds);
            }
            // Places the temporary shadow at the same x offset as the new row, sized to the header
            // plus subsections plus shadow.
            Header.TempShadowFrame.Layout(new Rectangle(width, 0, Width, _heightOfHeader + Header.SubSectionsHeight + AppConstants.ShadowSize - Header.Y));
        }

        /// <summary>
        /// Returns from the subsection levels to the top-level section row, and returns true once
        /// the animation completes. It returns false without animating when there is no selected
        /// subsection, no second navigation level is in use, and the side list has only been
        /// deselected.
        /// </summary>
        private async Task<bool> AnimateBackToSection(bool navigate)
        {
            var list = new List<Task>();

            var newSubSections = Context.SelectedSection?.SubSections.Select(subSection => subSection.ToControl(false)).ToList();

            // Takes the section that owns the first selected subsection. It falls back to
            // Context.SelectedSection below when that is null and second-level navigation is in
            // use.
            var selectedSection = Header.SelectedSubSections?.Count > 0 ? Header.SelectedSubSections?.FirstOrDefault()?.Section : null;

            if (NoSecondNavigationLevel)
            {
                if (Context.SelectedSection?.SubSections!=null)
                {
                    foreach (var elem in Context.SelectedSection?.SubSections)
                    {
                        elem.Selected = false;
                    }
                }              
            }
            if (selectedSection == null)
            {
                if (NoSecondNavigationLevel)
                {
                    ContextShowSecondLevel(navigate, null);
                    foreach (var elem in SideList.SubSection)
                    {
                        elem.Selected = false;
                    }
                    return false;

                }
                else
                {
                    selectedSection = Context.SelectedSection;
                }
            }

            var noSubsections = Context.NoSubsections;
            // When the context reports no subsections, the section selection itself is cleared. In
            // that case LayoutSelected is skipped further down.
            if (noSubsections)
            {
                Context.SelectedSection = null;
                _lastSelectedHeader.IsSelected = false;
            }

            ContextShowSecondLevel(navigate, null);


            if (newSubSections == null)
            {
                newSubSections = new List<SubSectionStickyHeaderControl>();
            }
            
            if (selectedSection != null)
            {
                foreach (var subSection in selectedSection.SubSections)
                {
                    subSection.Selected = false;
                }
            }

            if (SideList.SubSection.Count > 0)
            {
                list.Add(LayoutHelper.LayoutTo(SideList, GetBounds(-SideListWidth, SideList.Y, SideListWidth, Height - SideList.Y), _rollAnimLength, Easing.CubicInOut,
                    _cancellationTokenSource.Token));
            }

            // On widths above MinimumTabletWidth, the shadow frame slides right and collapses to
            // zero height over 100 ms.
            if (Width > MinimumTabletWidth)
            {
                list.Add(LayoutHelper.LayoutTo(Header.ShadowFrame, GetBounds(Header.ShadowFrame.X + Width, Header.ShadowFrame.Y, Header.ShadowFrame.Width, 0), 100, Easing.CubicInOut,
                    _cancellationTokenSource.Token));
            }

            if (Header.SelectedSubSections != null)
            {
                list.AddRange(Header.SelectedSubSections.Select(subSectionStickyHeaderControl =>
                    LayoutHelper.LayoutTo(subSectionStickyHeaderControl, GetBounds(subSectionStickyHeaderControl.X + Width, subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width,
                        subSectionStickyHeaderControl.Height), 200, Easing.CubicInOut, _cancellationTokenSource.Token)));
            }

            Header.AnimatingNewSection = true;
            Header.Layout(new Rectangle(0, 0, Width, Header.ControlMaxHeight), SafeArea);

            Header.SelectedSection(null);
            Header.LastSubSectionsHeight = 0;

            var sectionsBounds = Header.GetSectionsBounds(Width, true);

            // Bounds are consumed from the end: the first entry of Header.Sections gets the last
            // bound. Sections beyond the number of bounds are left untouched.
            var boundsIndex = sectionsBounds.Count - 1;

            foreach (var section in Header.Sections)
            {
                if (boundsIndex > -1)
                {
                    var bounds = GetBounds(sectionsBounds[boundsIndex].X, sectionsBounds[boundsIndex].Y - Header.Y, sectionsBounds[boundsIndex].Width, sectionsBounds[boundsIndex].Height);
                    section.IsVisible = true;
                    list.Add(LayoutHelper.LayoutTo(section, bounds, 800, Easing.CubicInOut, _cancellationTokenSource.Token));
                    boundsIndex--;
                }
            }
            Header.MeasureSection(Width);
            Header.SubSectionsHeight = 0;
            
            // Starts the new row of the current section's subsections at x = -Width, in parallel
            // with the other animations.
            list.Add(AnimateNewSubSection(newSubSections, -(int)Width, true));
            _heightOfHeader = Header.ControlMaxHeight;

            if (!noSubsections)
            {
                _lastSelectedHeader.LayoutSelected(true);
            }

            _isSubSectionsHidden = false;
            _secondSectionSelected = false;

            // With side-list items, the content's top is header height plus subsection height
            // minus the buffer height; otherwise it is header height minus the buffer height.
            var transitionFix = SideList.SubSection.Count > 0 ? Header.SubSectionsHeight - _buffer.LayoutHeight : -_buffer.LayoutHeight;            

            list.Add(LayoutHelper.LayoutTo(_content, GetBounds(0, _heightOfHeader + transitionFix, Width, Height - (_heightOfHeader + transitionFix)), _rollAnimLength, Easing.CubicInOut,
                    _cancellationTokenSource.Token));

            await Task.WhenAll(list);

            // Selected subsections are cleared only after the animations finish, because the
            // slide-out above reads their current positions.
            for (var i = Header.SelectedSubSections.Count - 1; i > -1; i--)
            {
                Header.SelectedSubSections.RemoveAt(i);
            }

            // Parks the side list off screen at -SideListWidth and empties it, matching the
            // position it was animated to.
            if (SideList.SubSection.Count > 0)
            {
                _currentSideListPosition = -SideListWidth;
                SideList.SubSection = new List<StickyHeaderViewModelBase.Section>();
            }

            var newSubSectionsCount = newSubSections.Count;
            var allSubSections = Header.SubSections.ToList();
            // Everything except the last newSubSectionsCount entries of Header.SubSections is
            // removed. Only the freshly added row stays.
            for (var i = allSubSections.Count - newSubSectionsCount - 1; i > -1; i--)
            {
                Header.Children.Remove(allSubSections[i]);
            }

            Header.Layout(new Rectangle(0, 0, Width, Header.ControlMaxHeight + Header.SubSectionsHeight), SafeArea);
            Header.AnimatingNewSection = false;

            return true;
        }

        /// <summary>
        /// Ignores taps while this page or the navigator is busy, or when the navigator is not in
        /// the sticky header. The finally block always clears both busy flags and re-lays out the
        /// page, even if an animation throws.
        /// </summary>
        private async Task SectionClicked(object sender)
        {
            if (_busy || _navigator.IsBusy || !_navigator.InStickyHeader)
            {
                return;
            }

            _busy = true;
            _navigator.SetIsBusy(true);
            try
            {
            Header.ForceSingleSection = false;

            if (sender is StickyHeaderControl sectionSender && _canExecute)
            {
                bool added = false;
                bool removed = false;

                await sectionSender.LayoutClick();
                if (Context.MultiselectionEnabled)
                {
                    var selectedSections = Context.SelectedSections;
                    // Membership is toggled by Guid. First throws InvalidOperationException if
                    // Context.Sections has no section with the sender's Guid.
                    if (!selectedSections.Any(s => s.Guid == sectionSender.Guid))
                    {
                        added = true;
                        selectedSections.Add(Context.Sections.First(t => t.Guid == sectionSender.Guid));
                        // IsSelected is not set here for the first selection (count 1) or, below,
                        // for removing the last one (count 0). Those two cases run
                        // AnimateNewSection instead.
                        if (!(selectedSections.Count == 1)) sectionSender.IsSelected = true;

                    }
                    else
                    {
                        removed = true;
                        selectedSections.Remove(Context.Sections.First(t => t.Guid == sectionSender.Guid));
                        if (selectedSections.Any()) sectionSender.IsSelected = false;
                    }
                    Context.SelectedSections = selectedSections;

                    // Only the transitions from 0 to 1 or from 1 to 0 selected sections animate
                    // the header. Other changes just refresh the second level.
                    if ((selectedSections.Count == 1 & added) || (selectedSections.Count == 0 & removed))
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

            // A layout refresh deferred because of a rotation runs once, after the click is
            // handled, and the flag is then cleared.
            if (_refreshViewAfterRotation)
            {
               RefreshScrollAfterRotation();
                _refreshViewAfterRotation = false;
            }
            }
            finally
            {
            _busy = false;
            LayoutChildren(0, 0, Width, Height);
            _navigator.SetIsBusy(false);
            }
        }
    }
}
