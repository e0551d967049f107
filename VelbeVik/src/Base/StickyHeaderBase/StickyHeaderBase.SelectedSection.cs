/*
 * Handles a tap on a top-level section header by updating the view model's selected section and
 * re-laying out the header, the sub-section row, the side list and the content to match. The
 * _busyRoll flag makes the method ignore taps while an earlier run is still in progress, and each
 * return after it is set clears it again. The method takes one of three paths: it animates back
 * when the same section is tapped again; it opens a section when none is selected; otherwise it
 * either collapses the current section or switches to a different one. Layout changes are queued
 * as LayoutHelper.LayoutTo tasks and awaited together, or applied at once with Layout when
 * enableAnimations is false. The sender and its index are stored at the end, and the next call
 * uses that index to choose the slide direction.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.StickyHeader;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.Base.StickyHeaderBase
{
    /// <summary>
    /// Base class for sticky headers
    /// </summary>
    public abstract partial class StickyHeaderBase<T> : BindableContextBaseCustom<T>, IStickyHeaderContainer where T : StickyHeaderViewModelBase
    {
        /// <summary>
        /// navigate is only forwarded to ContextShowSecondLevel and AnimateBackToSection;
        /// enableAnimations picks between animated and immediate layout in every branch.
        /// </summary>
        async void SelectedSection(StickyHeaderControl sectionSender, bool navigate = true, bool enableAnimations = true)
        {
            // Returns before _busyRoll is set, so a rejected tap leaves the state untouched;
            // without _content there is nothing to lay out.
            if (_busyRoll || _content is null) return;
            _busyRoll = true;
            List<Task> tasks = new List<Task>();
            // Runs before any new LayoutTo task is queued, and every task below takes
            // _cancellationTokenSource.Token.
            CancelLayoutTo();

            // if we select the same first section we have to go back
            if ((_secondSectionSelected && sectionSender == _lastSelectedHeader) || (NoSecondNavigationLevel && Header.SelectedSubSections.Count > 0))
            {
                // The flag is released only after the back animation has finished, so taps made
                // during it are ignored.
                await AnimateBackToSection(navigate);
                _busyRoll = false;
                return;
            }

            // Keeps at most one header marked as selected when switching to another header.
            if (_lastSelectedHeader != null && _lastSelectedHeader != sectionSender) _lastSelectedHeader.IsSelected = false;

            sectionSender.IsSelected = !sectionSender.IsSelected;

            // Header controls and view model sections are matched by Guid, because they are
            // separate objects.
            Guid selectedSectionGuid = sectionSender.Guid;
            // Captured before any layout change, so the new widths and Y positions are computed
            // from the frame before the tap.
            Rectangle lastContentBounds = _content.Bounds;

            // First selection: no section is open yet.
            if (Context.SelectedSection == null)
            {
                // First throws if no view model section has the tapped Guid.
                Context.SelectedSection = Context.Sections.First(x => x.Guid == selectedSectionGuid);

                // A second level opens only if the section has sub-sections or the context has
                // none at all; otherwise the branch at the else below runs.
                if (Context.SelectedSection.SubSections.Count > 0 || Context.NoSubsections)
                {
                    ContextShowSecondLevel(navigate);

                    // Wide layout with a side list: the sub-section row is collapsed to zero
                    // height and the sub-sections go into the side list at x = 0. The content
                    // shifts right and narrows by SideListWidth, e.g. with content 1000 wide and
                    // SideListWidth 250 it ends at x = 250, width 750.
                    if (Width > MinimumTabletWidth && NoSecondNavigationLevel)
                    {
                        _isSubSectionsHidden = true;
                        Header.SubSectionsHeight = 0;
                        SideList.SubSection = Context.SelectedSection.SubSections;
                        _currentSideListPosition = 0;

                        if (enableAnimations)
                        {
                            tasks.Add(LayoutHelper.LayoutTo(SideList, GetBounds(0, _heightOfHeader, SideListWidth, Height - _heightOfHeader), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                            tasks.Add(LayoutHelper.LayoutTo(_content, GetBounds(SideListWidth, lastContentBounds.Y, lastContentBounds.Width - SideListWidth, lastContentBounds.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        }
                        else
                        {
                            SideList.Layout(GetBounds(0, _heightOfHeader, SideListWidth, Height - _heightOfHeader));
                            _content.Layout(GetBounds(SideListWidth, lastContentBounds.Y, lastContentBounds.Width - SideListWidth, lastContentBounds.Height));
                        }
                    }
                    else
                    {
                        // Narrow layout: the header is laid out at full height and the content is
                        // placed below the header plus the sub-section row, minus the buffer
                        // height.
                        _heightOfHeader = Header.ControlMaxHeight;
                        Header.Layout(GetBounds(0, 0, Width, Header.ControlMaxHeight), SafeArea);
                        Header.LayoutSections(Header.ControlMaxHeight);
                        // Awaited before SubSectionsHeight is read on the following lines, since
                        // those lines use the height it leaves.
                        await LayoutSubSectionStack(enableAnimations);
                        Header.LayoutShadows(Width, _heightOfHeader + Header.SubSectionsHeight);

                        // For example, ControlMaxHeight 120, SubSectionsHeight 48 and a buffer
                        // height of 20 give contentY 148 and a content height of Height - 148.
                        double contentY = Header.ControlMaxHeight + Header.SubSectionsHeight - _buffer.Height;
                        if (enableAnimations) tasks.Add(LayoutHelper.LayoutTo(_content, GetBounds(_content.X, contentY, Width, Height - contentY), 200, Easing.CubicInOut, _cancellationTokenSource.Token));
                        else _content.Layout(GetBounds(_content.X, contentY, Width, Height - contentY));
                    }

                    // In the non-animated cases the list is empty and this completes at once.
                    await Task.WhenAll(tasks);

                    // With no sub-sections at all, the code moves straight to the second level by
                    // running the sub-section click with null arguments and an empty side list.
                    if (Context.NoSubsections)
                    {
                        CurrentNavigationLevel = NavigationLevel.Second;
                        _lastSelectedHeader = Header.Sections.First(x => x.Guid == selectedSectionGuid);
                        SideList.SubSection = new List<StickyHeaderViewModelBase.Section>();
                        await AnimateSubSectionClick(null, null, false, enableAnimations);
                    }

                    // The two flags hold only for this forced LayoutChildren pass and are restored
                    // straight after it.
                    _canExecute = false;
                    _forceLayoutChildren = true;
                    LayoutChildren(0, 0, Width, Height);
                    _forceLayoutChildren = false;
                    _canExecute = true;
                }
                else
                {
                    // The section has nothing to show, so the selection is dropped again unless
                    // ForceHideSubsections returns true.
                    if (!Context.ForceHideSubsections()) Context.SelectedSection = null;
                    ContextShowSecondLevel(navigate);
                    _isSubSectionsHidden = true;
                }

                // Stores the sender and its index for the next call, then releases the busy flag.
                _lastSelectedHeader = sectionSender;
                _lastSenderIndex = Header.Sections.IndexOf(_lastSelectedHeader);
                _busyRoll = false;
                return;
            }

            // Clears the sub-section selection of the previously open section before it is
            // replaced.
            foreach (var section in Context.SelectedSection.SubSections)
                section.Selected = false;

            Context.SelectedSection = Context.Sections.First(x => x.Guid == selectedSectionGuid);

            // A null _lastSelectedHeader counts as a different section.
            bool isDifferentSection = Context.SelectedSection.Guid != _lastSelectedHeader?.Guid;

            // The switch branch runs only for a different section that has something to show
            // (sub-sections, NoSubsections or forced hiding) and, when multiselection is enabled,
            // at least one selected section. Every other case collapses the current section.
            if (!(isDifferentSection && (Context.SelectedSection.SubSections.Count > 0 || Context.NoSubsections || Context.ForceHideSubsections()) && (!Context.MultiselectionEnabled || Context.SelectedSections.Any())))
            {
                // Computed before SelectedSection is cleared below, because it reads that
                // section's Guid.
                bool navigationFromContextItem = (Context.SelectedSection.Guid == _lastSelectedHeader?.Guid) && Context.NoSubsections;
                // Single throws if no header control, or more than one, has this Guid.
                StickyHeaderControl SectionContextControl = Header.Sections.Single(x => x.Guid == selectedSectionGuid);

                Context.SelectedSection = null;
                Header.SelectedSection(null); 

                // Makes all section headers visible again after the collapse.
                foreach (StickyHeaderControl section in Header.Sections) section.IsVisible = true;

                _secondSectionSelected = false;
                bool hasSecondNavigationLevel = NoSecondNavigationLevel;
                ContextShowSecondLevel(navigate);

                _heightOfHeader = Header.MeasureSection(Width);

                // The buffer covers the gap between full and minimum header height, e.g. 120 - 60
                // = 60.
                if (_buffer != null) _buffer.LayoutHeight = Header.ControlMaxHeight - Header.ControlMinHeight;

                if (enableAnimations) Header.MakeDirtyControl();
                if (enableAnimations) tasks.Add(LayoutHelper.LayoutTo(Header, GetBounds(0, 0, Width, Header.ControlMaxHeight), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                else Header.Layout(GetBounds(0, 0, Width, Header.ControlMaxHeight));

                // Both operands are bools, so the non-short-circuit & evaluates both and gives the
                // same result as &&. The side list slides off to -SideListWidth, and the content
                // returns to x = 0 and widens by SideListWidth.
                if (Width > MinimumTabletWidth & hasSecondNavigationLevel)
                {
                    if (enableAnimations) tasks.Add(LayoutHelper.LayoutTo(SideList, GetBounds(-SideListWidth, Header.ControlOneRowMaxHeight, SideListWidth, Height - Header.ControlOneRowMaxHeight), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                    else SideList.Layout(GetBounds(-SideListWidth, Header.ControlOneRowMaxHeight, SideListWidth, Height - Header.ControlOneRowMaxHeight));

                    // For example, ControlMaxHeight 120 and a buffer LayoutHeight of 60 put the
                    // content top at 60.
                    double targetY = Header.ControlMaxHeight - _buffer.LayoutHeight;
                    if (enableAnimations) tasks.Add(LayoutHelper.LayoutTo(_content, GetBounds(0, targetY, lastContentBounds.Width + SideListWidth, Height - targetY), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                    else _content.Layout(GetBounds(0, targetY, lastContentBounds.Width + SideListWidth, Height - targetY));

                    _currentSideListPosition = -SideListWidth;
                }
                else
                {
                    // Narrow layout: the content moves up to targetY and each existing sub-section
                    // control is shifted vertically by the row height diff.
                    double targetY = Header.ControlMaxHeight - _buffer.LayoutHeight;
                    double diff = Header.SubSectionsHeight;

                    if (enableAnimations)
                    {
                        tasks.Add(LayoutHelper.LayoutTo(_content, GetBounds(0, targetY, lastContentBounds.Width, Height - targetY), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        tasks.AddRange(Header.SubSections.Select(control => LayoutHelper.LayoutTo(control, new Rectangle(control.X, control.Y + diff, control.Width, control.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token)));
                    }
                    else
                    {
                        _content.Layout(GetBounds(0, targetY, lastContentBounds.Width, Height - targetY));
                        foreach (SubSectionStickyHeaderControl control in Header.SubSections) control.Layout(new Rectangle(control.X, control.Y - diff, control.Width, control.Height));
                    }
                }

                // Coming back from a context item, the section control is moved to the right edge:
                // x = Width - control width.
                if (navigationFromContextItem)
                {
                    if (enableAnimations) tasks.Add(LayoutHelper.LayoutTo(SectionContextControl, GetBounds(Width - SectionContextControl.Width, SectionContextControl.Y, SectionContextControl.Width, SectionContextControl.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                    else SectionContextControl.Layout(GetBounds(Width - SectionContextControl.Width, SectionContextControl.Y, SectionContextControl.Width, SectionContextControl.Height));
                }

                // The sub-section controls are removed only after the animations that move them
                // have finished.
                await Task.WhenAll(tasks);

                // delete subsection
                List<SubSectionStickyHeaderControl> subSectionsToRemove = Header.SubSections.ToList();

                // Iterates over a ToList snapshot, so removing controls from Header.Children does
                // not change the sequence being walked.
                for (int i = subSectionsToRemove.Count - 1; i > -1; i--)
                    Header.Children.Remove(subSectionsToRemove[i]);

                // Resets both row heights and empties the side list so the next opening starts
                // from a collapsed state.
                Header.SubSectionsHeight = 0;
                Header.LastSubSectionsHeight = 0;
                _isSubSectionsHidden = true;
                SideList.SubSection = new List<StickyHeaderViewModelBase.Section>();

                Header.LayoutSections(Header.MeasureSection(Width));
            }
            else
            {
                // Set only when the user is currently at the second navigation level.
                RefreshView = CurrentNavigationLevel == NavigationLevel.Second;
                bool oldHasSecondLevel = NoSecondNavigationLevel;
                _secondSectionSelected = false;
                ContextShowSecondLevel(navigate);

                // Same direct jump to the second level as in the first-selection branch, for
                // contexts without sub-sections.
                if (Context.NoSubsections)
                {
                    CurrentNavigationLevel = NavigationLevel.Second;
                    _lastSelectedHeader = Header.Sections.First(x => x.Guid == selectedSectionGuid);
                    SideList.SubSection = new List<StickyHeaderViewModelBase.Section>();
                    await AnimateSubSectionClick(null, null, false, enableAnimations);
                }

                // Just update the menu when user goes to a new SubSection or it's a tablet
                if (Width > MinimumTabletWidth && oldHasSecondLevel && !Context.NoSubsections) // TABLET
                {
                    // The layout previously had a side list: it slides off to the left and the
                    // content widens back by SideListWidth.
                    if (enableAnimations)
                    {
                        tasks.Add(LayoutHelper.LayoutTo(SideList, GetBounds(-SideListWidth, Header.ControlOneRowMaxHeight, SideListWidth, Height - Header.ControlMaxHeight), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        tasks.Add(LayoutHelper.LayoutTo(_content, GetBounds(0, lastContentBounds.Y, lastContentBounds.Width + SideListWidth, lastContentBounds.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                    }
                    else
                    {
                        SideList.Layout(GetBounds(-SideListWidth, Header.ControlOneRowMaxHeight, SideListWidth, Height - Header.ControlMaxHeight));
                        _content.Layout(GetBounds(0, lastContentBounds.Y, lastContentBounds.Width + SideListWidth, lastContentBounds.Height));
                    }

                    _currentSideListPosition = -SideListWidth;
                    // The side list is emptied only after it has slid out of view.
                    await Task.WhenAll(tasks);
                    SideList.SubSection = new List<StickyHeaderViewModelBase.Section>();
                }

                // Wide layout that now uses the side list: old sub-section controls slide out. If
                // the tapped header lies left of the previous one (index 3 before, 1 now), the
                // offset is -Width; otherwise it is +Width.
                if (Width > MinimumTabletWidth && NoSecondNavigationLevel && !Context.NoSubsections)
                {
                    if (_lastSenderIndex > Header.Sections.IndexOf(sectionSender))
                    {
                        await AnimateNewSubSection(new List<SubSectionStickyHeaderControl>(), -(int)Width, enableAnimations);
                    }
                    else
                    {
                        await AnimateNewSubSection(new List<SubSectionStickyHeaderControl>(), (int)Width, enableAnimations);
                    }

                    // delete subsection
                    List<SubSectionStickyHeaderControl> toRemove = Header.SubSections.ToList();
                    // Removes the controls that have slid out, iterating over a snapshot.
                    for (int i = toRemove.Count - 1; i > -1; i--)
                        Header.Children.Remove(toRemove[i]);

                    SideList.SubSection = Context.SelectedSection.SubSections;
                    _isSubSectionsHidden = true;

                    _heightOfHeader = NoSecondNavigationLevel ? Header.ControlMaxHeight : Header.ControlOneRowMaxHeight;

                    if(oldHasSecondLevel != NoSecondNavigationLevel)
                    {
                        // The header's Y is -ControlMaxHeight + _heightOfHeader: 0 when the full
                        // height is used, negative otherwise, which pushes the taller header up
                        // out of view.
                        Header.Layout(new Rectangle(0, -Header.ControlMaxHeight + _heightOfHeader, Width, _heightOfHeader), SafeArea);
                        Header.LayoutSections(_heightOfHeader);
                    }

                    if (enableAnimations) tasks.Add(LayoutHelper.LayoutTo(SideList, GetBounds(0, _heightOfHeader, SideListWidth, Height - _heightOfHeader), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                    else SideList.Layout(GetBounds(0, _heightOfHeader, SideListWidth, Height - _heightOfHeader));

                    // A missing buffer counts as zero height.
                    double height = _buffer?.Height ?? 0;
                    if (enableAnimations) tasks.Add(LayoutHelper.LayoutTo(_content, GetBounds(SideListWidth, _heightOfHeader - height, Width - SideListWidth, Height - _heightOfHeader), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                    else _content.Layout(GetBounds(SideListWidth, _heightOfHeader - height, Width - SideListWidth, Height - _heightOfHeader));

                    _currentSideListPosition = 0;
                    await Task.WhenAll(tasks);
                    if (NoSecondNavigationLevel) _secondSectionSelected = false;
                }
                else if (!Context.NoSubsections)
                {
                    // Builds fresh sub-section controls for the newly selected section from its
                    // view model data.
                    List<SubSectionStickyHeaderControl> newSubSections = Context.SelectedSection.SubSections.Select(subSection => subSection.ToControl(false)).ToList();

                    int existingSubSectionsCount = 0;
                    // Existing controls are counted only in a narrow layout that had no side list
                    // and already had a selected header.
                    if (!oldHasSecondLevel && Width < MinimumTabletWidth && _lastSelectedHeader != null)
                        existingSubSectionsCount = Header.SubSections.Count;

                    int newSubSectionsCount = newSubSections.Count;

                    if (oldHasSecondLevel && existingSubSectionsCount < 1) Header.SubSectionsHeight = 0;

                    // Set for the duration of the sub-section swap and reset once the old controls
                    // have been removed.
                    Header.AnimatingNewSection = true;
                    Header.Layout(new Rectangle(Header.X, 0, Width, Header.ControlMaxHeight), SafeArea);
                    Header.LayoutSections(Header.ControlMaxHeight);
                    _heightOfHeader = Header.ControlMaxHeight;
                    // Traced: with SubSectionsHeight 48 and LastSubSectionsHeight 0 the height
                    // stays 48; with LastSubSectionsHeight 1 it drops to 0.
                    Header.SubSectionsHeight -= Header.LastSubSectionsHeight * Header.SubSectionsHeight;
                    Header.LastSubSectionsHeight = 0;

                    // The slide direction uses the same index comparison as the side-list branch.
                    tasks.Add(_lastSenderIndex > Header.Sections.IndexOf(sectionSender)
                        ? AnimateNewSubSection(newSubSections, -(int)Width, enableAnimations)
                        : AnimateNewSubSection(newSubSections, (int)Width, enableAnimations));

                    _isSubSectionsHidden = false;

                    // Negative buffer heights are clamped to zero before computing the content
                    // position.
                    double bufferHeight = _buffer.Height > 0 ? _buffer.Height : 0;
                    double contentY = _heightOfHeader + Header.SubSectionsHeight - bufferHeight;
                    if (enableAnimations) tasks.Add(LayoutHelper.LayoutTo(_content, GetBounds(0, contentY, Width, Height - contentY), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                    else _content.Layout(GetBounds(0, contentY, Width, Height - contentY));

                    await Task.WhenAll(tasks);

                    // delete old subsections
                    List<SubSectionStickyHeaderControl> currentSubSections = Header.SubSections.ToList();
                    // The old controls come first in the list, so only the first Count -
                    // newSubSectionsCount entries are removed. For example, 3 old and 4 new
                    // controls give i = 2 down to 0, which removes the three old ones.
                    for (int i = currentSubSections.Count - newSubSectionsCount - 1; i > -1; i--)
                        Header.Children.Remove(currentSubSections[i]);

                    // Re-lays out the header and its shadows when its height no longer matches the
                    // header plus the sub-section row, or when the section has no sub-sections.
                    if (Header.Height != Header.ControlMaxHeight + Header.SubSectionsHeight || newSubSectionsCount == 0)
                    {
                        Header.Layout(new Rectangle(Header.X, 0, Width, Header.ControlMaxHeight + Header.SubSectionsHeight), SafeArea);
                        Header.LayoutShadows(Width, Header.Height);
                    }

                    Header.AnimatingNewSection = false;
                }
            }

            // Recorded for the next call: the index sets the slide direction and the header is
            // compared when the same section is tapped again.
            _lastSelectedHeader = sectionSender;
            _lastSenderIndex = Header.Sections.IndexOf(_lastSelectedHeader);
            _busyRoll = false;
        }

    }
}
