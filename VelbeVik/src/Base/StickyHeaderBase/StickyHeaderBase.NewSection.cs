/*
 * Runs the header animation when the user taps a top-level section of a sticky header page.
 * AnimateNewSection picks one of four paths: collapse back to the section row, switch from one
 * selected section to another, open a first selection, or fall back when the section has nothing
 * to show. Each path moves the Header, the side list, the sub-section row and the _content view
 * together. On wide layouts without a second navigation level, sub-sections go into a side list at
 * the left; otherwise they are stacked as rows under the header by LayoutSubSectionStack or
 * AnimateNewSubSection. All paths share the _busyRoll guard and the fields _lastSelectedHeader,
 * _lastSenderIndex and _secondSectionSelected, which carry state from one tap to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.StickyHeader;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using static VelbeVik.SubViews.StickyHeader.StickyHeaderViewModelBase;

namespace VelbeVik.Base.StickyHeaderBase
{
    public abstract partial class StickyHeaderBase<T> : BindableContextBaseCustom<T>, IStickyHeaderContainer
        where T : StickyHeaderViewModelBase
    {
        /// <summary>
        /// Every layout change is either added to tasks and awaited together with Task.WhenAll, or
        /// applied at once with Layout when enableAnimations is false, so both modes end in the
        /// same geometry. navigate only decides whether ContextShowSecondLevel runs the view
        /// model's command.
        /// </summary>
        private async Task AnimateNewSection(StickyHeaderControl sectionSender, bool navigate, bool enableAnimations = true)
        {
            // A tap that arrives while an earlier roll is still running, or before the content
            // view exists, is dropped rather than queued.
            if (_busyRoll || _content == null)
            {
                return;
            }

            // _busyRoll is cleared on both normal exits: after AnimateBackToSection and at the end
            // of the method.
            _busyRoll = true;

            List<Task> tasks = new List<Task>();

            // Cancels layout animations that are still running, so this roll starts from where the
            // views are now.
            CancelLayoutTo();

            // Tapping the header that opened the current second section, or tapping while
            // sub-sections are already selected with no second navigation level, goes back instead
            // of opening a section.
            if (_secondSectionSelected && sectionSender == _lastSelectedHeader
                || NoSecondNavigationLevel && Header.SelectedSubSections.Count > 0)
            {
                await AnimateBackToSection(navigate);
                _busyRoll = false;
                return;
            }

            // Only one header control is shown as selected at a time. Tapping the same header
            // again leaves it to the toggle below.
            if (_lastSelectedHeader != null && _lastSelectedHeader != sectionSender)
            {
                _lastSelectedHeader.IsSelected = false;
            }

            // Toggling means a second tap on an already selected header clears its selected state.
            sectionSender.IsSelected = !sectionSender.IsSelected;
            var selectedSectionGuid = sectionSender.Guid;

            // Captured before any layout below, so every branch works from the content's bounds at
            // the moment of the tap.
            Rectangle contentBounds = _content.Bounds;

            // A section was already open, so this tap either collapses it or switches to another
            // section.
            if (Context.SelectedSection != null)
            {
                foreach (var subSection in Context.SelectedSection.SubSections)
                {
                    subSection.Selected = false;
                }

                // First throws if no section carries the tapped control's Guid, so every header
                // control must have a matching section in Context.Sections.
                Context.SelectedSection =
                    Context.Sections.First(t => t.Guid == selectedSectionGuid);

                // Collapses when the same header is tapped again, when the new section has no
                // sub-sections and neither NoSubsections nor ForceHideSubsections applies, or when
                // multiselection is on and nothing is selected. Any other case switches sections
                // in the else branch.
                if (Context.SelectedSection.Guid == _lastSelectedHeader?.Guid
                    || Context.SelectedSection.SubSections.Count <= 0 && !Context.NoSubsections &&
                    !Context.ForceHideSubsections()
                    || Context.MultiselectionEnabled && !Context.SelectedSections.Any())
                {
                    // True only for a repeat tap on a section that has no sub-sections by design.
                    // It is used below to slide that header control to the right edge.
                    var hideSubSections =
                        Context.SelectedSection.Guid == _lastSelectedHeader?.Guid
                        && Context.NoSubsections;

                    // Single throws unless exactly one header control matches, and the lookup must
                    // happen before SelectedSection is cleared on the next line.
                    var flagItem =
                        Header.Sections.Single(section =>
                            section.Guid == Context.SelectedSection.Guid);
                    Context.SelectedSection = null;
                    Header.SelectedSection(null);

                    // Restores every section control, since an open section may have hidden its
                    // neighbours.
                    foreach (StickyHeaderControl stickyHeaderControl in Header.Sections)
                    {
                        stickyHeaderControl.IsVisible = true;
                    }

                    _secondSectionSelected = false;

                    var wasNoSecondNavigationLevel = NoSecondNavigationLevel;
                    ContextShowSecondLevel(navigate);

                    // With no section selected, the header is re-measured for the current width
                    // before the buffer and header bounds are set.
                    _heightOfHeader = Header.MeasureSection(Width);
                    if (_buffer != null)
                    {
                        // The buffer covers the gap between the expanded and collapsed header
                        // heights. contentTop below is measured from it.
                        _buffer.LayoutHeight = Header.ControlMaxHeight - Header.ControlMinHeight;
                    }

                    // MakeDirtyControl is called only before the animated path.
                    if (enableAnimations)
                    {
                        Header.MakeDirtyControl();
                        tasks.Add(LayoutHelper.LayoutTo(Header, GetBounds(0, 0, Width, Header.ControlMaxHeight), _rollAnimLength,
                             Easing.CubicInOut, _cancellationTokenSource.Token));
                    }
                    else
                    {
                        Header.Layout(GetBounds(0, 0, Width, Header.ControlMaxHeight));
                    }

                    // Tablet width with the side list showing: the side list slides off to x =
                    // -SideListWidth, and the content reclaims its width. For example, content 700
                    // wide with a side list of 300 grows to 1000.
                    if (Width > MinimumTabletWidth & wasNoSecondNavigationLevel)
                    {
                        if (enableAnimations)
                        {
                            tasks.Add(LayoutHelper.LayoutTo(SideList,
                                GetBounds(
                                    -SideListWidth,
                                    Header.ControlOneRowMaxHeight, SideListWidth,
                                    Height - Header.ControlOneRowMaxHeight), _rollAnimLength,
                                Easing.CubicInOut, _cancellationTokenSource.Token));
                        }
                        else
                        {
                            SideList.Layout(
                                GetBounds(
                                    -SideListWidth,
                                    Header.ControlOneRowMaxHeight, SideListWidth,
                                    Height - Header.ControlOneRowMaxHeight));
                        }

                        // The content top is the expanded header height minus the buffer height,
                        // i.e. the collapsed header height.
                        var contentTop = Header.ControlMaxHeight - _buffer.LayoutHeight;

                        if (enableAnimations)
                        {
                            tasks.Add(LayoutHelper.LayoutTo(_content,
                                GetBounds(0, contentTop,
                                    contentBounds.Width + SideListWidth, Height - contentTop),
                                _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        }
                        else
                        {
                            _content.Layout(GetBounds(0, contentTop,
                                contentBounds.Width + SideListWidth, Height - contentTop));
                        }

                        // Records that the side list is now off-screen, matching the layout just
                        // applied.
                        _currentSideListPosition = -SideListWidth;
                    }
                    else
                    {
                        var contentTop = Header.ControlMaxHeight - _buffer.LayoutHeight;
                        // The sub-section rows move up by their combined height, out from under
                        // the header, before they are removed after the animations.
                        var diff = Header.SubSectionsHeight;
                        if (enableAnimations)
                        {
                            tasks.Add(LayoutHelper.LayoutTo(_content,
                                GetBounds(0, contentTop, contentBounds.Width,
                                    Height - contentTop), _rollAnimLength, Easing.CubicInOut,
                                _cancellationTokenSource.Token));

                            // One LayoutTo task per sub-section control, all with the same
                            // duration and easing, so they move together with the content.
                            tasks.AddRange(Header.SubSections.Select(subSection =>
                                LayoutHelper.LayoutTo(subSection,
                                    new Rectangle(subSection.X, subSection.Y - diff, subSection.Width,
                                        subSection.Height), _rollAnimLength,
                                    Easing.CubicInOut, _cancellationTokenSource.Token)));
                        }
                        else
                        {
                            _content.Layout(GetBounds(0, contentTop, contentBounds.Width,
                                Height - contentTop));
                            foreach (var subSection in Header.SubSections)
                            {
                                subSection.Layout(new Rectangle(subSection.X, subSection.Y - diff,
                                    subSection.Width, subSection.Height));
                            }
                        }
                    }

                    // For a repeat tap on a section without sub-sections, its header control moves
                    // flush to the right edge: x = Width - flagItem.Width, keeping its Y and size.
                    if (hideSubSections)
                    {
                        if (enableAnimations)
                        {
                            tasks.Add(LayoutHelper.LayoutTo(flagItem, GetBounds(Width - flagItem.Width,
                                flagItem.Y, flagItem.Width, flagItem.Height), _rollAnimLength, Easing.CubicInOut,
                                _cancellationTokenSource.Token));
                        }
                        else
                        {
                            flagItem.Layout(GetBounds(Width - flagItem.Width,
                                flagItem.Y, flagItem.Width, flagItem.Height));
                        }
                    }

                    // The sub-section controls may only be removed after every slide has finished,
                    // or they would vanish before they leave the screen.
                    await Task.WhenAll(tasks);

                    // Iterating over a snapshot from the end lets Header.Children shrink safely
                    // while the loop runs.
                    var subSections = Header.SubSections.ToList();
                    for (var i = subSections.Count - 1; i > -1; i--)
                    {
                        Header.Children.Remove(subSections[i]);
                    }
                    Header.SubSectionsHeight = 0;
                    Header.LastSubSectionsHeight = 0;
                    _isSubSectionsHidden = true;
                    // Resets the header's sub-section state, empties the side list and lays the
                    // sections out again for the current width.
                    SideList.SubSection = new List<Section>();
                    Header.LayoutSections(Header.MeasureSection(Width));
                }
                else
                {
                    // RefreshView is set only when the page is already at the second navigation
                    // level at the moment of the switch.
                    RefreshView = CurrentNavigationLevel == NavigationLevel.Second;

                    // Same reason as wasNoSecondNavigationLevel: this is the level state from
                    // before ContextShowSecondLevel runs.
                    var currentNoSecondNavigationLevelStatus = NoSecondNavigationLevel;
                    _secondSectionSelected = false;
                    ContextShowSecondLevel(navigate);

                    // A section without sub-sections goes straight to the second level, as if a
                    // sub-section had been clicked, with _lastSelectedHeader pointing at its
                    // control.
                    if (Context.NoSubsections)
                    {
                        CurrentNavigationLevel = NavigationLevel.Second;
                        _lastSelectedHeader = Header.Sections.First(section =>
                            section.Guid == Context.SelectedSection.Guid);
                        SideList.SubSection = new List<Section>();
                        await AnimateSubSectionClick(null, null, false, enableAnimations);
                    }

                    // If the side list was showing before this tap, it is first slid out and the
                    // content widened. This finishes before the next block may slide it back in
                    // with the new section's items.
                    if (Width > MinimumTabletWidth & currentNoSecondNavigationLevelStatus && !Context.NoSubsections)
                    {
                        if (enableAnimations)
                        {
                            tasks.Add(LayoutHelper.LayoutTo(SideList,
                              GetBounds(
                                  -SideListWidth,
                                  Header.ControlOneRowMaxHeight, SideListWidth,
                                  Height - Header.ControlMaxHeight), _rollAnimLength, Easing.CubicInOut,
                              _cancellationTokenSource.Token));

                            tasks.Add(LayoutHelper.LayoutTo(_content,
                                GetBounds(0, contentBounds.Y,
                                    contentBounds.Width + SideListWidth, contentBounds.Height),
                                _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        }
                        else
                        {
                            SideList.Layout(
                                GetBounds(
                                    -SideListWidth,
                                    Header.ControlOneRowMaxHeight, SideListWidth,
                                    Height - Header.ControlMaxHeight));

                            _content.Layout(GetBounds(0, contentBounds.Y,
                                contentBounds.Width + SideListWidth, contentBounds.Height));
                        }
                        _currentSideListPosition = -SideListWidth;

                        // Awaited here rather than at the end, so the side list is fully hidden
                        // before its item source is cleared.
                        await Task.WhenAll(tasks);

                        SideList.SubSection = new List<Section>();
                    }

                    // Tablet width and still no second navigation level: the new section's
                    // sub-sections are shown in the side list instead of as header rows.
                    if (Width > MinimumTabletWidth && NoSecondNavigationLevel &&
                        !Context.NoSubsections)
                    {
                        // The slide direction comes from the relative position of the old and new
                        // headers. Moving to a header further left passes -Width, moving right
                        // passes +Width. For example, going from index 3 to 1 slides by -Width.
                        if (_lastSenderIndex > Header.Sections.IndexOf(sectionSender))
                        {
                            await AnimateNewSubSection(new List<SubSectionStickyHeaderControl>(),
                                -(int) Width, enableAnimations);
                        }
                        else
                        {
                            await AnimateNewSubSection(new List<SubSectionStickyHeaderControl>(),
                                (int) Width, enableAnimations);
                        }

                        // The header's sub-section controls are dropped after the slide-out,
                        // because the side list now shows these items.
                        var subSections = Header.SubSections.ToList();
                        for (var i = subSections.Count - 1; i > -1; i--)
                        {
                            Header.Children.Remove(subSections[i]);
                        }

                        // The side list is bound to the section's own SubSections collection, not
                        // to a copy.
                        SideList.SubSection = Context.SelectedSection.SubSections;
                        _isSubSectionsHidden = true;
                        // The header is only one row high when there is a second navigation level.
                        _heightOfHeader = NoSecondNavigationLevel
                            ? Header.ControlMaxHeight
                            : Header.ControlOneRowMaxHeight;
                        // The header is laid out again only when the level state has changed. Its
                        // Y is -ControlMaxHeight + _heightOfHeader, which is 0 when the header is
                        // at full height.
                        if (currentNoSecondNavigationLevelStatus != NoSecondNavigationLevel)
                        {
                            Header.Layout(new Rectangle(0, -Header.ControlMaxHeight + _heightOfHeader,
                                Width, _heightOfHeader), SafeArea);
                            Header.LayoutSections(_heightOfHeader);
                        }

                        if (enableAnimations)
                        {
                            tasks.Add(LayoutHelper.LayoutTo(SideList, GetBounds(0, _heightOfHeader,
                                SideListWidth, Height - _heightOfHeader),
                                _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        }
                        else
                        {
                            SideList.Layout(GetBounds(0, _heightOfHeader,
                                SideListWidth, Height - _heightOfHeader));
                        }

                        // A missing buffer counts as 0. The content is raised by the buffer height
                        // while keeping the height that fits under the header.
                        var buffer = _buffer?.Height ?? 0;
                        if (enableAnimations)
                        {
                            tasks.Add(LayoutHelper.LayoutTo(_content,
                                GetBounds(SideListWidth, _heightOfHeader - buffer,
                                    Width - SideListWidth, Height - _heightOfHeader), _rollAnimLength,
                                Easing.CubicInOut, _cancellationTokenSource.Token));
                        }
                        else
                        {
                            _content.Layout(GetBounds(SideListWidth, _heightOfHeader - buffer,
                                Width - SideListWidth, Height - _heightOfHeader));
                        }

                        // Records that the side list is now on-screen at x = 0.
                        _currentSideListPosition = 0;

                        await Task.WhenAll(tasks);

                        if (NoSecondNavigationLevel)
                        {
                            _secondSectionSelected = false;
                        }
                    }
                    else
                    {
                        // Narrow layout, or a second navigation level: the new section's
                        // sub-sections become header rows that slide in while the old ones slide
                        // out.
                        if (!Context.NoSubsections)
                        {
                            var subSectionControls = Context.SelectedSection.SubSections
                                .Select(subSection => subSection.ToControl(false)).ToList();
                            // On a phone-width layout that had a second level and a previous
                            // header, the number of rows already on screen is counted. With none
                            // counted after a no-second-level state, the sub-section height is
                            // reset below.
                            var extraSubSectionLines = 0;
                            if (!currentNoSecondNavigationLevelStatus
                                && Width < MinimumTabletWidth && _lastSelectedHeader != null)
                            {
                                extraSubSectionLines = Header.SubSections.Count;
                            }

                            var currentSubSectionCount = subSectionControls.Count;

                            // Coming from the side-list layout, no header rows were on screen, so
                            // their height is zeroed before the new rows are measured.
                            if (currentNoSecondNavigationLevelStatus && extraSubSectionLines < 1)
                            {
                                Header.SubSectionsHeight = 0;
                            }

                            // AnimatingNewSection is set before the header is pinned to the top at
                            // full height and cleared only after the old rows are removed.
                            Header.AnimatingNewSection = true;
                            Header.Layout(
                                new Rectangle(Header.X, 0, Width,
                                    Header.ControlMaxHeight), SafeArea);
                            Header.LayoutSections(Header.ControlMaxHeight);
                            _heightOfHeader = Header.ControlMaxHeight;
                            Header.SubSectionsHeight -= Header.LastSubSectionsHeight *
                                Header.SubSectionsHeight;
                            Header.LastSubSectionsHeight = 0;

                            // Started but not awaited yet, so the rows slide at the same time as
                            // the content moves below. The direction follows the same index rule
                            // as above.
                            tasks.Add(_lastSenderIndex > Header.Sections.IndexOf(sectionSender)
                                ? AnimateNewSubSection(subSectionControls, -(int) Width, enableAnimations)
                                : AnimateNewSubSection(subSectionControls, (int) Width, enableAnimations));

                            _isSubSectionsHidden = false;
                            // A negative buffer height counts as 0. The content top is the header
                            // height plus the sub-section height, minus the buffer.
                            var diff = _buffer.Height > 0 ? _buffer.Height : 0;

                            if (enableAnimations)
                            {
                                tasks.Add(LayoutHelper.LayoutTo(_content,
                                GetBounds(0,
                                    _heightOfHeader + Header.SubSectionsHeight -
                                    diff, Width,
                                    Height - (_heightOfHeader + Header.SubSectionsHeight - diff)),
                                _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                            }
                            else
                            {
                                _content.Layout(GetBounds(0,
                                    _heightOfHeader + Header.SubSectionsHeight -
                                    diff, Width,
                                    Height - (_heightOfHeader + Header.SubSectionsHeight - diff)));
                            }

                            // Waits for the sub-section slide and the content move together.
                            await Task.WhenAll(tasks);

                            var subSections = Header.SubSections.ToList();
                            // Only the older rows are removed. The last currentSubSectionCount
                            // entries are kept as the new ones. For example, 3 old + 4 new = 7
                            // controls: i runs 2, 1, 0, so indices 0 to 2 are removed.
                            for (var i = subSections.Count - currentSubSectionCount - 1; i > -1; i--)
                            {
                                Header.Children.Remove(subSections[i]);
                            }

                            // The header is resized to its full height plus the rows, with fresh
                            // shadows, when its height is off or when the new section has no rows
                            // at all.
                            if (Header.Height !=
                                Header.ControlMaxHeight + Header.SubSectionsHeight ||
                                currentSubSectionCount == 0)
                            {
                                Header.Layout(
                                    new Rectangle(Header.X, 0, Width,
                                        Header.ControlMaxHeight + Header.SubSectionsHeight), SafeArea);
                                Header.LayoutShadows(Width, Header.Height);
                            }

                            Header.AnimatingNewSection = false;
                        }
                    }
                }
            }
            else
            {
                // No section was open, so this tap opens one. As above, First throws if the Guid
                // has no matching section.
                Context.SelectedSection =
                    Context.Sections.First(t => t.Guid == selectedSectionGuid);

                // A section with sub-sections, or one marked NoSubsections, is opened. Otherwise
                // the else branch only updates the view model state.
                if (Context.SelectedSection.SubSections.Count > 0 || Context.NoSubsections)
                {
                    ContextShowSecondLevel(navigate);

                    // Tablet width with no second level: the sub-sections go into the side list,
                    // which slides in at x = 0, and the content is shifted right and narrowed by
                    // SideListWidth.
                    if (Width > MinimumTabletWidth && NoSecondNavigationLevel)
                    {
                        _isSubSectionsHidden = true;
                        Header.SubSectionsHeight = 0;
                        // SubSectionsHeight is 0 because no rows are stacked under the header in
                        // this layout.
                        SideList.SubSection = Context.SelectedSection.SubSections;
                        _currentSideListPosition = 0;

                        if (enableAnimations)
                        {
                            tasks.Add(LayoutHelper.LayoutTo(SideList, GetBounds(0, _heightOfHeader,
                                SideListWidth, Height - _heightOfHeader),
                                _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));

                            tasks.Add(LayoutHelper.LayoutTo(_content,
                                GetBounds(SideListWidth, contentBounds.Y,
                                    contentBounds.Width - SideListWidth, contentBounds.Height),
                                _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        }
                        else
                        {
                            SideList.Layout(GetBounds(0, _heightOfHeader,
                                SideListWidth, Height - _heightOfHeader));

                            _content.Layout(GetBounds(SideListWidth, contentBounds.Y,
                                contentBounds.Width - SideListWidth, contentBounds.Height));
                        }
                    }
                    else
                    {
                        // Narrow layout: the header is fixed at full height at the top, and the
                        // rows are stacked under it before the content is moved.
                        _heightOfHeader = Header.ControlMaxHeight;
                        Header.Layout(GetBounds(0, 0, Width, Header.ControlMaxHeight), SafeArea);
                        Header.LayoutSections(Header.ControlMaxHeight);

                        // Awaited, so SubSectionsHeight reflects the stacked rows before the
                        // shadows and content top are computed from it.
                        await LayoutSubSectionStack(enableAnimations);

                        Header.LayoutShadows(Width, _heightOfHeader + Header.SubSectionsHeight);

                        // The content starts under the header and its rows, raised by the buffer
                        // height.
                        var contentTop = Header.ControlMaxHeight + Header.SubSectionsHeight - _buffer.Height;
                        if (enableAnimations)
                        {
                            // This move uses a fixed duration of 200 instead of _rollAnimLength.
                            tasks.Add(LayoutHelper.LayoutTo(_content,
                                GetBounds(_content.X, contentTop, Width, Height - contentTop),
                                200, Easing.CubicInOut, _cancellationTokenSource.Token));
                        }
                        else
                        {
                            _content.Layout(GetBounds(_content.X, contentTop, Width, Height - contentTop));
                        }
                    }

                    // Only the side-list branch adds tasks. In the narrow branch, tasks holds just
                    // the content move.
                    await Task.WhenAll(tasks);

                    // As in the switch path, a section without sub-sections goes straight to the
                    // second level once the opening layout has finished.
                    if (Context.NoSubsections)
                    {
                        CurrentNavigationLevel = NavigationLevel.Second;
                        _lastSelectedHeader = Header.Sections.First(section =>
                            section.Guid == Context.SelectedSection.Guid);
                        SideList.SubSection = new List<Section>();
                        await AnimateSubSectionClick(null, null, false, enableAnimations);
                    }

                    // _canExecute and _forceLayoutChildren are changed only around this one
                    // LayoutChildren call and put back straight after it.
                    _canExecute = false;
                    _forceLayoutChildren = true;
                    LayoutChildren(0, 0, Width, Height);
                    _forceLayoutChildren = false;
                    _canExecute = true;
                }
                else
                {
                    // A section with nothing to show stays selected only when ForceHideSubsections
                    // is true.
                    if (!Context.ForceHideSubsections())
                    {
                        Context.SelectedSection = null;
                    }

                    ContextShowSecondLevel(navigate);
                    _isSubSectionsHidden = true;
                }
            }

            // Stored for the next tap: the header decides the repeat-tap checks, and its index
            // decides the slide direction.
            _lastSelectedHeader = sectionSender;
            _lastSenderIndex = Header.Sections.IndexOf(_lastSelectedHeader);

            // Cleared last, so a new tap cannot start while any await above is pending.
            _busyRoll = false;
        }

        /// <summary>
        /// Runs ShowSecondLevelCommand only when navigate is true, with a null parameter.
        /// _selectedProduct is assigned on every call, so calls from this file without a product
        /// set it to null.
        /// </summary>
        private void ContextShowSecondLevel(bool navigate = false,
            NavigationElement selectedProduct = null)
        {
            if (navigate)
                Context.ShowSecondLevelCommand.Execute(null);

            _selectedProduct = selectedProduct;
        }

        /// <summary>
        /// Builds header row controls for the selected section's sub-sections, then moves each down
        /// to its row under the header. Reads Context.SelectedSection, so it must only be called
        /// while a section is selected.
        /// </summary>
        private async Task LayoutSubSectionStack(bool enableAnimations = true)
        {
            var newSubSections = Context.SelectedSection.SubSections
                .Select(subSection => subSection.ToControl(false)).ToList();

            Header.AnimatingNewSection = true;
            Header.LastSubSectionsHeight = 0;
            // Each tuple pairs a new control with the bounds Header computed for it from
            // SubSectionHeight.
            foreach (var viewFrame in Header.GetSubSectionsBounds(newSubSections, SubSectionHeight))
            {
                // Every control is inserted at child index 2, so later controls end up ahead of
                // earlier ones in Children.
                Header.Children.Insert(2,
                    viewFrame.Item1);
                // Each control's click is routed to SubSectionClicked with true as the second
                // argument.
                viewFrame.Item1.ClickEvent += async (sender, args) =>
                {
                    await SubSectionClicked(sender, true);
                };
                var bounds = viewFrame.Item2;
                // Y is zeroed, so every control first sits at the top with only its computed X and
                // size. The loop below adds the vertical row offset.
                bounds.Y = 0;
                viewFrame.Item1.Layout(bounds);
            }

            List<Task> tasks = new List<Task>();
            // Running offset, starting under the full-height header and growing by one
            // SubSectionHeight per new row.
            var buffer = Header.ControlMaxHeight;

            // previousX starts at the edge where a row begins: Width for right to left, 0 for left
            // to right.
            var previousX = _isRightToLeft ? Width : 0;
            var isFirst = true;

            foreach (SubSectionStickyHeaderControl subSection in Header.SubSections)
            {
                // Right to left: a row whose right edge is within 10 units of Width starts a new
                // line, except when it is the first row (previousX is still Width).
                if (System.Math.Abs(subSection.X + subSection.Width - Width) < 10
                    && previousX != Width
                    && _isRightToLeft)
                {
                    buffer += SubSectionHeight;
                }
                else if (previousX >= subSection.X && !_isRightToLeft)
                {
                    // Left to right: a control whose X is not past the previous one wraps to a new
                    // row, except the first control. For example, with X values 0, 120, 240, 0, a
                    // header height of 100 and rows of 40, the offsets are 100, 100, 100, 140.
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        buffer += SubSectionHeight;
                    }
                }

                if (enableAnimations)
                {
                    // The animated path moves the control with a translation, while the
                    // non-animated path below changes its laid-out Y by the same offset.
                    tasks.Add(subSection.TranslateTo(0, buffer, _rollAnimLength,
                        Easing.CubicInOut));

                }
                else
                {
                    subSection.Layout(new Rectangle(subSection.X, subSection.Y + buffer,
                        subSection.Width, subSection.Height));
                }

                // The next control is compared with this one's X to detect a wrap.
                previousX = subSection.X;

            }

            // Once every row has arrived, the animation flag is cleared and the sub-sections are
            // marked visible.
            await Task.WhenAll(tasks);
            Header.AnimatingNewSection = false;
            _isSubSectionsHidden = false;

        }
    }
}
