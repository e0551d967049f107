/*
 * Shows a side list of subsections beside the content on wide screens, and folds it back into
 * header subsection controls on narrow ones. It also links the scroll view to a collapsing header
 * and handles taps in the side list and on header subsections. The methods share several fields:
 * _heightOfHeader, _lastScrollYPosition, _currentSideListPosition, _secondSectionSelected and
 * _isSubSectionsHidden. The _busy flag keeps the scroll, rotation and selection handlers from
 * running over each other, and SubSectionClicked also holds the navigator's busy flag.
 * ScrollerOnScrolled is replayed with the last scroll position to realign the header after
 * rotation or a subsection tap. A binding context change subscribes the view model events that
 * drive the second-level mode and programmatic scrolling.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.StickyHeader;
using VelbeVik.Navigator;
using VelbeVik.Services;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Search;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.StickyHeader;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace VelbeVik.Base.StickyHeaderBase
{
    public abstract partial class StickyHeaderBase<T> : BindableContextBaseCustom<T>, IStickyHeaderContainer where T : StickyHeaderViewModelBase
    {
        /// <summary>
        /// Has two paths. Above MinimumTabletWidth it fills the side list from the selected section
        /// or from the header's selected subsections, or just repositions it. Otherwise it turns
        /// the side list entries back into header controls and slides the list off-screen to the
        /// left.
        /// </summary>
        private void LayoutSideList(double width)
        {
            // A wide width with a null SideList falls to the else-if, where SideList?.SubSection
            // is null, so nothing is laid out.
            if (width > MinimumTabletWidth && SideList != null)
            {
                // Layout SideList Pages or Products Page if NoSecondNavigationLevel set
                if (NoSecondNavigationLevel && Context.SelectedSection?.SubSections != null)
                {
                    // Runs only while the side list is empty, so later layout passes at the same
                    // width skip the rebuild and reach the reposition step further down.
                    if (SideList.SubSection == null || SideList.SubSection.Count == 0)
                    {
                        var controlHeight = Header.ControlOneRowMaxHeight;
                        // Set first Subsection as selected for SideList
                        var subSections = Context.SelectedSection.SubSections;
                        // Marks subsections up to the first one whose Guid matches the first
                        // selected header subsection. Earlier ones become false, the match becomes
                        // true, and later ones keep their old value. With A, B, C and a selected
                        // Guid of B: A is false, B is true, C is untouched. With no match, all are
                        // false.
                        if (Header.SelectedSubSections?.Count > 0)
                        {
                            var firstSelectedSubSectionGuid = Header.SelectedSubSections.FirstOrDefault()?.Guid;
                            foreach (var subSection in subSections)
                            {
                                var guid = subSection.Guid;
                                if (guid == firstSelectedSubSectionGuid)
                                {
                                    subSection.Selected = true;
                                    break;
                                }
                                
                                subSection.Selected = false;
                            }
                        }
                        SideList.SubSection = subSections;
                        _currentSideListPosition = 0;
                        // The side list sits under one header row at x 0 and fills the remaining
                        // height. Content is shifted right by SideListWidth using the old
                        // _heightOfHeader, which is only updated afterwards.
                        SideList.Layout(GetBounds(0, controlHeight, SideListWidth, Height - controlHeight));
                        _content.Layout(GetBounds(SideListWidth, _heightOfHeader,
                            _content.Width - SideListWidth, _content.Height));
                        // Bounds are handed out in reverse. With 3 sizes and 4 sections, section 0
                        // gets sizes[2], section 1 gets sizes[1] and section 2 gets sizes[0].
                        // Section 3 keeps its current layout and visibility.
                        var sizes = Header.GetSectionsBounds(width);
                        var controlIndex = sizes.Count - 1;
                        foreach (var control in Header.Sections)
                        {
                            if (controlIndex > -1)
                            {
                                control.IsVisible = true;
                                control.Layout(sizes[controlIndex]);
                                controlIndex--;
                            }
                        }
                        // From here the header is one row high, because its subsections now live
                        // in the side list.
                        _heightOfHeader = controlHeight;

                        // Removing all header Subsections
                        for (var i = Header.SelectedSubSections.Count - 1; i > -1; i--)
                            Header.SelectedSubSections.RemoveAt(i);
                        var headerSubSections = Header.SubSections.ToList();
                        for (var i = headerSubSections.Count - 1; i > -1; i--)
                            Header.Children.Remove(headerSubSections[i]);
                        Header.SubSectionsHeight = 0;
                        Header.SelectedSection(null);
                        // Resetting these flags leaves the narrow path with a fresh start when the
                        // width shrinks again.
                        _secondSectionSelected = false;
                        _isSubSectionsHidden = true;
                        return;
                    }
                }

                // If only one section is linked to this page, the Subsections are loaded in the header instead of being hidden permanently
                if (SideList.SubSection != null && SideList.SubSection.Count == 0 && Header.SelectedSubSections.Count > 0)
                {
                    if (Header.SelectedSubSections.Count > 0)
                    {
                        // The side list is refilled with the children of the first selected header
                        // subsection's section, and the last selected one is marked as selected
                        // among them.
                        var subSections = Header.SelectedSubSections.FirstOrDefault()?.Section.SubSections;
                        if (subSections != null && subSections.Any())
                        {
                            var lastSubSection = Header.SelectedSubSections.LastOrDefault()?.Section;
                            // Set last subsection to selected
                            foreach (var ctx in subSections.Where(section => section == lastSubSection))
                            {
                                ctx.Selected = true;
                            }

                            var controlHeight = Header.ControlOneRowMaxHeight;
                            SideList.SubSection = subSections;
                            _currentSideListPosition = 0;
                            SideList.Layout(GetBounds(0, controlHeight, SideListWidth, Height - controlHeight));
                            _content.Layout(GetBounds(SideListWidth, _heightOfHeader,
                                _content.Width - SideListWidth, _content.Height));
                            // The first selected header control is stretched to the full width at
                            // one row's height, keeping its X and Y.
                            Header.SelectedSubSections[0].Layout(GetBounds(Header.SelectedSubSections[0].X,
                                Header.SelectedSubSections[0].Y, width, controlHeight));
                            _heightOfHeader = controlHeight;

                            // Removing all subsections except first
                            for (var i = Header.SelectedSubSections.Count - 1; i > 0; i--)
                            {
                                Header.Children.Remove(Header.SelectedSubSections[i]);
                                Header.SelectedSubSections.RemoveAt(i);
                            }

                            // Deselecting showcase button if no subsections where matched
                            foreach (var subSection in Header.SelectedSubSections)
                            {
                                // When no last subsection was found, the one kept control gets the
                                // GrayEclipse background.
                                if (lastSubSection == null)
                                    subSection.BackgroundColor = Colors.GrayEclipse;
                            }

                            // Removing all header Subsections
                            var headerSubSections = Header.SubSections.ToList();
                            for (var i = headerSubSections.Count - 1; i > -1; i--)
                            {
                                // A header subsection survives only if it is selected and no
                                // second section is selected.
                                if (!headerSubSections[i].Selected || _secondSectionSelected)
                                    Header.Children.Remove(headerSubSections[i]);
                            }
                            Header.SubSectionsHeight = 0;
                        }
                    }

                    // Set even when the selected subsection had no children, so the header treats
                    // its subsections as hidden either way.
                    _isSubSectionsHidden = true;
                    return;
                }

                // Otherwise the list is only moved to its stored x. This is skipped while a
                // "LayoutTo" animation runs, so the animation's bounds are not overwritten halfway
                // through.
                if (SideList.SubSection?.Count > 0 && !SideList.AnimationIsRunning("LayoutTo"))
                {
                    SideList.Layout(GetBounds(_currentSideListPosition, SideList.Y, SideListWidth, Height - SideList.Y));
                }
            }

            // Minimize SideList
            else if (SideList?.SubSection != null && SideList.SubSection.Count != 0)
            {
                // Each side list section becomes a fresh header control through ToControl(true).
                var subSections = SideList.SubSection.Select(subSection => subSection.ToControl(true))
                    .ToList();
                
                // Selecting subsection which is subsite of the controlled side
                SubSectionStickyHeaderControl subSectionSelected = subSections.Find(subSection => subSection.Selected);

                if (subSectionSelected != null)
                {
                    // In second-level mode, only the last selected header section stays visible.
                    // It is squeezed into the side list's width at the current header height, and
                    // the selected subsection is added after it.
                    if (NoSecondNavigationLevel)
                    {
                        _secondSectionSelected = true;
                        Header.SelectedSection(_lastSelectedHeader);
                        foreach (var control in Header.Sections)
                        {
                            if (control != _lastSelectedHeader)
                                control.IsVisible = false;

                            else
                            {
                                control.Layout(GetBounds(0, 0, SideListWidth, _heightOfHeader));
                            }
                        }
                    }

                    Header.Children.Add(subSectionSelected);
                    Header.SelectedSubSections.Add(subSectionSelected);
                    _currentSideListPosition = 0;
                    _isSubSectionsHidden = true;
                }
                else
                {
                    // With no selection, every former side list entry is added to the header as a
                    // subsection row, and the subsections count as shown.
                    if (subSections.Count > 0)
                    {
                        AddSubSectionSections(subSections, 0, false);
                    }
                    _isSubSectionsHidden = false;
                }

                // An empty list rather than null. This is what lets the wide branch above
                // recognise the return to tablet width.
                SideList.SubSection = new List<StickyHeaderViewModelBase.Section>();
                // Parks the list exactly its own width to the left of the screen.
                _currentSideListPosition = -SideListWidth;
                Header.LastSubSectionsHeight = 0;
                // When no second level is used and nothing was selected, the header takes the
                // measured height of its section rows. Otherwise it is one row high. The value is
                // then pushed to every selected header control.
                _heightOfHeader = NoSecondNavigationLevel && subSectionSelected == null
                    ? Header.MeasureSection(width)
                    : Header.ControlOneRowMaxHeight;
                foreach (var subSection in Header.SelectedSubSections)
                {
                    subSection.ControlHeight = _heightOfHeader;
                }
                // Because x is now -SideListWidth, any SideListWidth over 1 makes the list keep
                // its current height. For example, a width of 300 puts x at -300, which is below
                // -1. Only a width of 1 or less fills the remaining height.
                SideList.Layout(GetBounds(_currentSideListPosition, _heightOfHeader, SideListWidth, _currentSideListPosition < -1 ? SideList.Height : Height - _heightOfHeader));
            }
        }

        /// <summary>
        /// Sealed, so derived pages cannot skip the MainLayout.BatchCommit that follows the base
        /// fill.
        /// </summary>
        protected sealed override void PostFill()
        {
            base.PostFill();
            MainLayout.BatchCommit();
        }
        
        /// <summary>
        /// When _busy is set, it only raises _refreshViewAfterRotation and returns.
        /// SubSectionClicked checks that flag.
        /// </summary>
        protected void RefreshScrollAfterRotation()
        {
            if (Scroller == null || Header == null) return;
            if (_busy)
            {
                _refreshViewAfterRotation = true;
                return;
            }

            _busy = true;
            if (_modalView != null)
            {
                // With a modal shown, LastSubSectionsHeight becomes 1 or 0 depending on whether
                // there are subsection rows. A CustomBoxView as the modal's first child collapses
                // the header to its minimum height.
                Header.LastSubSectionsHeight = Header.SubSectionsHeight > 0 ? 1 : 0;
                if (_modalView.Content is SubViews.Base.AbsoluteLayout absLayout && absLayout.Children.Any())
                {
                    if (absLayout.Children.FirstOrDefault() is CustomBoxView customBoxView)
                    {
                        customBoxView.LayoutHeight = Header.ControlMinHeight;
                        _heightOfHeader = Header.ControlMinHeight;
                    }
                }
            }
            else
            {
                Header.LastSubSectionsHeight = 0;
            }

            foreach (var subSection in Header.SelectedSubSections)
            {
                subSection.ControlHeight = _heightOfHeader;
            }

            // Replays the last scroll position. With movement 0 the header height is recomputed
            // from its current Y, clamped to the minimum and maximum. _busy stays set during the
            // replay, but ScrollerOnScrolled does not check it.
            ScrollerOnScrolled(null, new ScrolledEventArgs(0, _lastScrollYPosition));
            _busy = false;
            // _busy is cleared before LayoutChildren, so layout work done during that pass is not
            // blocked by this refresh.
            LayoutChildren(0, 0, Width, Height);
        }

        protected override void ApplicationElementDetailsView_BindingContextChanged(object sender, EventArgs e)
        {
            base.ApplicationElementDetailsView_BindingContextChanged(sender, e);
            // A null or wrongly typed context returns before subscribing. Each non-null context
            // gets both handlers attached.
            Context = BindingContext as T;
            if (Context == null) return;
            Context.NoSecondNavigationLevelChanged += NoSecondNavigationLevelHandler;
            Context.UpdateScrollPosition += UpdateScrollPositionHandler;
        }

        private void NoSecondNavigationLevelHandler(object sender, bool param)
        {
            NoSecondNavigationLevel = param;
        }
        
        /// <summary>
        /// Scrolling inside the header is passed on to the scroll view. Off iOS, the handler is
        /// skipped while _busy is set. It also does nothing when the content is shorter than the
        /// view or a modal is shown.
        /// </summary>
        private async void HeaderOnScroll(object sender, EventArgs eventArgs)
        {
            if (Device.RuntimePlatform != "iOS" && _busy)
                return;
            
            if (Scroller == null || GetCurrentScrollerStackHeight() < Height - Header.SubSectionsHeight || IsShowingModal) return;
            _busy = true;
            if (!(eventArgs is ScrolledEventArgs args)) return;
            var scrollYPosition = args.ScrollY;
            // Clamps the header scroll to ±_heightOfHeader. With a header height of 100, a ScrollY
            // of -250 becomes -100.
            if (Math.Abs(scrollYPosition) > _heightOfHeader)
            {
                if (scrollYPosition < 0)
                    scrollYPosition = -_heightOfHeader;
                else
                    scrollYPosition = _heightOfHeader;
            }

            // The scroll view moves by the header's backward delta, floored at 0 and capped at the
            // scrollable range. For example, a last position of 120 and a ScrollY of 40 give 80.
            var movement = _lastScrollYPosition - scrollYPosition;
            if (movement < 0) movement = 0;
            if (movement > Scroller.Content.Height - Scroller.Height)
                movement = Scroller.Content.Height - Scroller.Height;

            // Windows awaits an animated scroll. Other platforms fire an unanimated scroll without
            // awaiting it, and only for moves over one unit.
            if (_windowsPlatform)
                await Scroller.ScrollToAsync(0, movement, true);
            else
            {
                if (Math.Abs(movement) > 1)
                    Scroller.ScrollToAsync(0, movement, false);
            }

            _busy = false;
        }

        /// <summary>
        /// A negative _heightOfHeader stops the method after the new maximum is stored. Otherwise
        /// the height is clamped to the minimum, then forced to the maximum when it is too large or
        /// the scroll view has not scrolled past the maximum. A null Scroller makes that lifted
        /// comparison false.
        /// </summary>
        public void SetHeightProperty(int initialHeight)
        {
            Header.ControlMaxHeight = initialHeight;
            if (_heightOfHeader < 0) return;
            if (_heightOfHeader < Header.ControlMinHeight)
                _heightOfHeader = Header.ControlMinHeight;
            if (_heightOfHeader > Header.ControlMaxHeight || Scroller?.ScrollY < Header.ControlMaxHeight)
                _heightOfHeader = Header.ControlMaxHeight;

            // With a maximum of 200 and a header height of 60, a side list at Y 50 goes to 260.
            // One at Y 80 goes to 60.
            var yPos = Header.ControlMaxHeight + _heightOfHeader;
            if (SideList.Y > _heightOfHeader)
                yPos = _heightOfHeader;
            SideList.Layout(GetBounds(0, yPos, SideList.Width, Height - yPos));

            // Only selected header subsections take the new height.
            foreach (var subSection in Header.SubSections)
            {
                if (subSection.Selected)
                    subSection.ControlHeight = _heightOfHeader;
            }
        }

        /// <summary>
        /// Collapses and expands the header as the content scrolls. Overscroll, re-entry while a
        /// pass is running, _busyRoll and modals are ignored.
        /// </summary>
        private void ScrollerOnScrolled(object sender, ScrolledEventArgs scrolledEventArgs)
        {
            var scrollYPosition = scrolledEventArgs.ScrollY;
            if (scrollYPosition < 0 || _isScrolling || _busyRoll || IsShowingModal) return;
            _isScrolling = true;
            var movement = scrollYPosition - _lastScrollYPosition;
            var yPos = Header.Y - movement;
            if (scrollYPosition == 0 && _lastScrollYPosition == 0 && yPos < 0) yPos = 0;
            // The header's Y is kept between ControlMinHeight - (ControlMaxHeight +
            // SubSectionsHeight) and 0. With min 60, max 200 and subsections 50, the lower bound
            // is -190: a Y of -100 scrolled by 120 would reach -220, so it is clamped to -190.
            if (yPos < Header.ControlMinHeight - (Header.ControlMaxHeight + Header.SubSectionsHeight))
            {
                yPos = Header.ControlMinHeight - (Header.ControlMaxHeight + Header.SubSectionsHeight);
            }
            else if (yPos > 0) yPos = 0;

            var headerRec = new Rectangle(0, yPos, Width,
                Header.SubSectionsHeight + Header.ControlMaxHeight);

            // && binds tighter than ||. The header path is taken when moving down with the bottom
            // at or above full size, when moving up with the bottom at or below the minimum, or
            // when no layout change is pending.
            if (movement > 0 && Header.Bounds.Bottom <= Header.ControlMaxHeight + Header.SubSectionsHeight ||
                movement < 0 && Header.Bounds.Bottom >= Header.ControlMinHeight || !_scrollOnLayoutChange)
            {
                if (movement > 0)
                {
                    // Scrolling down shrinks the header height by the scroll delta, never below
                    // ControlMinHeight.
                    _heightOfHeader -= movement;
                    if (_heightOfHeader < Header.ControlMinHeight)
                        _heightOfHeader = Header.ControlMinHeight;
                    Header.Layout(headerRec, SafeArea);
                    Header.LayoutSections(_heightOfHeader);
                }
                else
                {
                    Header.Layout(headerRec, SafeArea);
                    // Going up, the height works out to ControlMaxHeight + yPos, clamped. A
                    // maximum of 200 and yPos -50 give 150.
                    _heightOfHeader = headerRec.Height + yPos - Header.SubSectionsHeight;
                    if (_heightOfHeader < Header.ControlMinHeight)
                        _heightOfHeader = Header.ControlMinHeight;
                    else if (_heightOfHeader > Header.ControlMaxHeight)
                        _heightOfHeader = Header.ControlMaxHeight;
                    Header.LayoutSections(_heightOfHeader);
                }

                // Gives the share of the subsection rows still shown. With max 200, subsections
                // 50, yPos -50 and height 150: (200 + 50 - 50 - 150) / 50 = 1.
                Header.LastSubSectionsHeight =
                    (Header.ControlMaxHeight + Header.SubSectionsHeight + yPos - _heightOfHeader) /
                    Header.SubSectionsHeight;
                foreach (var subSection in Header.SelectedSubSections)
                {
                    subSection.ControlHeight = _heightOfHeader;
                }
            }
            else
            {
                // For a scroll caused by a layout change, the header is realigned only when its
                // bounds differ. Clearing the flag sends the next scroll through the normal path.
                if (Header.Bounds != headerRec)
                {
                    Header.Layout(headerRec, SafeArea);
                    headerRec.Height = Header.SubSectionsHeight + Header.ControlMaxHeight;
                    _heightOfHeader = headerRec.Height + yPos - Header.SubSectionsHeight;
                    if (_heightOfHeader < Header.ControlMinHeight)
                        _heightOfHeader = Header.ControlMinHeight;
                    else if (_heightOfHeader > Header.ControlMaxHeight)
                        _heightOfHeader = Header.ControlMaxHeight;
                    Header.LayoutSections(_heightOfHeader);
                }

                _scrollOnLayoutChange = false;
            }

            // Tolerances of 1 and 0.5 keep small float differences from causing a relayout on
            // every scroll. A list parked off-screen (X < -1) keeps its height, as in
            // LayoutSideList.
            if (Math.Abs(SideList.Y - _heightOfHeader) > 1 ||
                Math.Abs(SideList.Height - (Height - _heightOfHeader)) > 0.5)
            {
                SideList.Layout(new Rectangle(SideList.X, _heightOfHeader, SideList.Width,
                    SideList.X < -1 ? SideList.Height : Height - _heightOfHeader));
            }

            _forcedLayout = true;
            // Stored as the base for the next scroll delta.
            _lastScrollYPosition = scrollYPosition;
            _isScrolling = false;
        }

        private async void UpdateScrollPositionHandler(object sender, int e)
        {
            // The view model's requested offset is applied without animation.
            if (Scroller != null)
                await Scroller?.ScrollToAsync(0, e, false);
        }

        private void SideListOnSideListItemSelected(object sender, EventArgs eventArgs)
        {
            var section = sender as StickyHeaderViewModelBase.Section;
            // While the navigator is busy or not in the sticky header, the tap is undone: the
            // tapped section is deselected and the previous one is forced back to selected.
            if (_navigator.IsBusy || !_navigator.InStickyHeader)
            {
                if (section != null)
                {
                    section.Selected = false;
                }

                if (_lastSideListItemSelected != null) _lastSideListItemSelected.ForceSetSelected();

                return;
            }

            // Acts when not busy, or when a different element was tapped. Tapping the shown
            // element again while busy only deselects it.
            if (!_busy || _selectedProduct != section?.Element)
            {
                _busy = true;
                // Clears the header subsection selection. When there was none, it sets RefreshView
                // instead.
                if (_lastSelectedSubSection != null)
                    _lastSelectedSubSection.Selected = false;
                else
                    RefreshView = true;
                _lastSelectedSubSection = null;

                _selectedProduct = section?.Element;
                Context.ShowContentCommand.Execute(_selectedProduct);
                _lastSideListItemSelected = section;
                _scrollOnLayoutChange = true;
                // The target offset is stored before scrolling. The resulting Scrolled event then
                // has movement 0 and, with _scrollOnLayoutChange set, only realigns the header
                // once. For example, max 200 and height 60 scroll to 140.
                _lastScrollYPosition = Header.ControlMaxHeight - _heightOfHeader;
                Scroller?.ScrollToAsync(0, Header.ControlMaxHeight - _heightOfHeader, false);
                _busy = false;
                return;
            }

            if (section != null)
            {
                section.Selected = false;
            }
        }

        private async Task SubSectionClicked(object sender, bool enableAnimations = true)
        {
            // Ignores taps while either busy flag is set. Both flags are released on every path
            // below except this guard.
            if (_busy || !(sender is SubSectionStickyHeaderControl subSectionSender) || _navigator.IsBusy) return;

            _navigator.SetIsBusy(true);
            _busy = true;
            // Running layout animations are cancelled before the click animation starts.
            CancelLayoutTo();

            if (enableAnimations)
                await subSectionSender.LayoutClick();

            if (_lastSelectedSubSection != null)
                _lastSelectedSubSection.Selected = false;
            _lastSelectedSubSection = subSectionSender;
            subSectionSender.Selected = true;
            // Load SideList if NoSecondNavigationLevel set
            StickyHeaderViewModelBase.Section section;
            // In second-level mode, the tapped Guid is first looked up among the children of the
            // last selected header subsection.
            if (_secondSectionSelected && Header.SelectedSubSections.Count > 0)
            {
                section = Header.SelectedSubSections.ElementAt(Header.SelectedSubSections.Count - 1).Section
                    .SubSections
                    .FirstOrDefault(e => e.Guid == subSectionSender.Guid);
                
                // With no match there, the tap may be on a selected header subsection itself. A
                // match opens the third level. The side list selection is cleared when the list is
                // on-screen (x near 0); otherwise the navigation-level-down animation runs.
                if (section == null)
                {
                    foreach (var selectedSubSection in Header.SelectedSubSections)
                    {
                        if (selectedSubSection.Guid == subSectionSender.Guid)
                        {
                            section = selectedSubSection.Section;
                        }
                    }

                    if (section != null)
                    {
                        Context.ShowThirdLevelCommand.Execute(section.Element);
                        _selectedProduct = null;
                        if (Math.Abs(_currentSideListPosition) < 1)
                        {
                            foreach (var sectionSubSection in SideList.SubSection)
                                sectionSubSection.Selected = false;
                        }
                        else
                        {
                            await AnimateNavigationLevelDown(subSectionSender);
                        }

                        _busy = false;
                        _navigator.SetIsBusy(false);
                        return;
                    }
                }
            }
            else
                section = Context.SelectedSection?.SubSections.FirstOrDefault(e => e.Guid == subSectionSender.Guid);

            // Nothing is shown when the section was not found, is already displayed, or no header
            // section was selected.
            if (section != null && _selectedProduct != section.Element && _lastSelectedHeader != null)
            {
                // At the first level, a leaf opens its content and a section with children opens
                // the third level. At the second level, content is always shown with RefreshView
                // set.
                if (!_secondSectionSelected)
                {
                    if (section.SubSections.Count == 0)
                        Context.ShowContentCommand.Execute(section.Element);
                    else
                        Context.ShowThirdLevelCommand.Execute(section.Element);
                }
                else
                {
                    RefreshView = true;
                    Context.ShowContentCommand.Execute(section.Element);
                }

                _selectedProduct = null;
                // A leaf or a second-level pick becomes the shown product. Header rows taller than
                // one subsection row decide whether the pick fits inline or needs a new row.
                if (section.SubSections.Count == 0 || _secondSectionSelected)
                {
                    _selectedProduct = section.Element;
                    if (Header.SubSectionsHeight > SubSectionHeight)
                    {
                        Header.SelectedSection(_lastSelectedHeader);
                        var standardHeaderSubSectionsWidth =
                            Header.SelectedSubSections.Sum(subSectionStickyHeaderControl =>
                                subSectionStickyHeaderControl.ControlSize.Width);
                        // It fits when the sender, the last header and all selected subsections
                        // together stay within the header width, or at the first level. For
                        // example, 200 + 200 + 350 = 750 fits in 800.
                        if (subSectionSender.ControlSize.Width + _lastSelectedHeader.Width +
                            standardHeaderSubSectionsWidth <= Header.Width ||
                            !_secondSectionSelected)
                        {
                            await AnimateSubSectionClick(subSectionSender, section, true, enableAnimations);
                            _secondSectionSelected = true;
                        }
                        else
                        {
                            // Need to add new row to header
                            Header.AnimatingNewSection = true;
                            // A copy of the tapped control is animated in as a new header row. All
                            // other header subsections are then removed, and the matching child of
                            // the last selected subsection is marked by Guid.
                            var copyOfSender = subSectionSender.Section.ToControl(true);
                            copyOfSender.Selected = true;

                            await AnimateNewSubSection(
                                new List<SubSectionStickyHeaderControl>() {copyOfSender},
                                (int) Width, enableAnimations);

                            // Removing displayed Subsections from Header
                            var headerSubSections = Header.SubSections.ToList();
                            for (var i = headerSubSections.Count - 1; i > -1; i--)
                            {
                                if (headerSubSections[i] != copyOfSender)
                                    Header.Children.Remove(headerSubSections[i]);
                            }

                            if (Header.SelectedSubSections.Count > 0)
                            {
                                var selectedSubSection = Header.SelectedSubSections.LastOrDefault();
                                var lastSubSection = selectedSubSection?.Section.SubSections;
                                if (lastSubSection != null)
                                    foreach (var lastSection in lastSubSection)
                                        lastSection.Selected = lastSection.Guid == copyOfSender.Guid;
                            }

                            // The header is laid out at full height, its sections at one row,
                            // before the early return clears the busy flags.
                            Header.Layout(new Rectangle(0, 0, Width,
                                Header.ControlMaxHeight + Header.SubSectionsHeight), SafeArea);
                            Header.LayoutSections(Header.ControlOneRowMaxHeight);
                            Header.AnimatingNewSection = false;
                            _secondSectionSelected = true;
                            _busy = false;
                            _navigator.SetIsBusy(false);
                            return;
                        }
                    }
                    else
                    {
                        // With a single row, only the Selected marks in the last selected
                        // subsection's children are updated. The last scroll position is then
                        // replayed to realign the header.
                        if (Header.SelectedSubSections.Count > 0)
                        {
                            var lastSelectedSubSection = Header.SelectedSubSections.LastOrDefault();
                            if (lastSelectedSubSection != null)
                                foreach (var lastSection in lastSelectedSubSection.Section.SubSections)
                                    lastSection.Selected = lastSection.Guid == subSectionSender.Guid;
                        }

                        _busyRoll = false;
                        ScrollerOnScrolled(null, new ScrolledEventArgs(0, _lastScrollYPosition));
                    }
                }
                else
                {
                    await AnimateSubSectionClick(subSectionSender, section, false, enableAnimations);
                    // Checks the flag that RefreshScrollAfterRotation raises when called during
                    // _busy, and clears it afterwards.
                    if (_refreshViewAfterRotation)
                    {
                        RefreshScrollAfterRotation();
                        _refreshViewAfterRotation = false;
                    }
                }
            }

            // The common exit releases both busy flags taken at the start.
            _busy = false;
            _navigator.SetIsBusy(false);
        }
    }
}
