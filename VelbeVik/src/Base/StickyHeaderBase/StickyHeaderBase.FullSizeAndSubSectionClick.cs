/*
 * Animates the sticky header when a sub-section is tapped, moving it from its multi-row layout to
 * a single selected row. AnimateSubSectionClick is the entry point: it works out a horizontal
 * slide distance, awaits LayoutFullSizeStickyHeader to roll the section rows into place, then
 * slides the sub-sections, shadow frames, side list and content together. Each move is either
 * queued as a LayoutHelper.LayoutTo animation on the shared cancellation token or applied at once
 * with Layout when animations are off. Several queued batches are awaited with Task.WhenAll before
 * later steps read the new positions. Shared fields such as _busyRoll, _heightOfHeader,
 * _secondSectionSelected and _currentSideListPosition carry the resulting state to the rest of the
 * class.
 */
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.Base.StickyHeaderBase
{
    using VelbeVik.Controls.StickyHeader;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using VelbeVik.Base.GenericView;
    using VelbeVik.Controls;
    using VelbeVik.Utilities.Layout;
    using VelbeVik.Utilities;
    using System.Collections.Generic;
    using Xamarin.Forms;

    public abstract partial class StickyHeaderBase<T> : BindableContextBaseCustom<T>, IStickyHeaderContainer where T : StickyHeaderViewModelBase
    {
        /// <summary>
        /// Lays the header out at full height: the selected section moves to the top-left, the
        /// other visible sections roll up out of view, and the sub-section rows restack under the
        /// section row. With moveSections false, and no second-level selection, the sections stay
        /// where they are and only the sub-sections and shadow move.
        /// </summary>
        private async Task LayoutFullSizeStickyHeader(bool moveSections = true, bool enableAnimations = true)
        {
            _heightOfHeader = Header.ControlMaxHeight;
            var taskCollection = new List<Task>();
            // When a second-level section is already shown and there is no deeper level, only the
            // selected header moves. Its width grows by the left safe-area inset so it still
            // reaches the screen edge.
            if (_secondSectionSelected && NoSecondNavigationLevel)
            {
                if (enableAnimations)
                    taskCollection.Add(LayoutHelper.LayoutTo(_lastSelectedHeader,
                    GetBounds(0, -Header.Y, _lastSelectedHeader.Width + Header.SafeArea.Left, _lastSelectedHeader.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                else
                    _lastSelectedHeader.Layout(GetBounds(0, -Header.Y, _lastSelectedHeader.Width + Header.SafeArea.Left, _lastSelectedHeader.Height));
            }
            else if (moveSections)
            {
                // Each section is handled on its own: the selected one is pinned at y = -Header.Y,
                // and the others with y >= 0 are moved to y = -height, just above the header.
                // Sections that already sit above zero are left alone.
                foreach (var section in Header.Sections)
                {
                    if (section == _lastSelectedHeader)
                    {
                        // Only the left inset is kept, so the pinned section clears a notch or
                        // rounded corner on that side and nothing else.
                        section.SafeArea = new SafeArea(Header.SafeArea.Left, 0, 0, 0);
                        if(enableAnimations)
                            taskCollection.Add(LayoutHelper.LayoutTo(section, GetBounds(0, -Header.Y, GetSelectedSectionWidth(), section.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        else
                            section.Layout(GetBounds(0, -Header.Y, GetSelectedSectionWidth(), section.Height));
                    }
                    else if (section.Y >= 0)
                    {
                        if (enableAnimations)
                            taskCollection.Add(LayoutHelper.LayoutTo(section,
                            new Rectangle(section.X, -section.Height, section.Width, section.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        else
                            section.Layout(new Rectangle(section.X, -section.Height, section.Width, section.Height));
                    }
                }
            }

            
            // The selected sub-sections keep their position and width and only change height to
            // one row, using a shorter 200 ms animation.
            if (enableAnimations)
                taskCollection.AddRange(from subSectionStickyHeaderControl in Header.SelectedSubSections

                                        select LayoutHelper.LayoutTo(subSectionStickyHeaderControl,
                                        new Rectangle(subSectionStickyHeaderControl.X, subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width, Header.ControlOneRowMaxHeight),
                                        200, Easing.CubicInOut, _cancellationTokenSource.Token));
            else
                foreach (var subSectionStickyHeaderControl in Header.SelectedSubSections)
                {
                    subSectionStickyHeaderControl.Layout(new Rectangle(subSectionStickyHeaderControl.X, subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width, Header.ControlOneRowMaxHeight));
                }

            // Sub-sections are restacked by row. A row is a run of consecutive controls with the
            // same current Y. The first row starts at ControlMaxHeight, and each change of Y moves
            // y down by SubSectionHeight.
            double y = Header.ControlMaxHeight;
            // Starting at positive infinity means the first sub-section always counts as a change
            // of Y. The isFirstSection flag then records its Y without moving y.
            double prevY = double.PositiveInfinity;
            var isFirstSection = true;
            foreach (var subSection in Header.SubSections)
            {
                // For example, controls at Y 10, 10 and 50 land at ControlMaxHeight,
                // ControlMaxHeight and ControlMaxHeight + SubSectionHeight. Only adjacent controls
                // are compared, so a Y that comes back later still starts a new row.
                if(prevY != subSection.Y)
                {
                    if (isFirstSection)
                    {
                        isFirstSection = false;
                        prevY = subSection.Y;
                    }
                    else
                    {
                        prevY = subSection.Y;
                        y = y + SubSectionHeight;
                    }
                }

                if (enableAnimations)
                    taskCollection.Add(LayoutHelper.LayoutTo(subSection,
                    new Rectangle(subSection.X, y, subSection.Width, subSection.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                else
                    subSection.Layout(new Rectangle(subSection.X, y, subSection.Width, subSection.Height));
            }

            // The shadow frame grows to cover the full header plus the sub-section rows plus the
            // shadow size.
            if(enableAnimations)
                taskCollection.Add(LayoutHelper.LayoutTo(Header.ShadowFrame,
                    new Rectangle(Header.ShadowFrame.X, Header.ShadowFrame.Y, Header.ShadowFrame.Width, Header.ControlMaxHeight + Header.SubSectionsHeight + AppConstants.ShadowSize),
                    _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
            else
                Header.ShadowFrame.Layout(new Rectangle(Header.ShadowFrame.X, Header.ShadowFrame.Y, Header.ShadowFrame.Width, Header.ControlMaxHeight + Header.SubSectionsHeight + AppConstants.ShadowSize));

            try
            {
                await Task.WhenAll(taskCollection);
            }catch (InvalidOperationException e) { /* catch InvalidOperationException: The tasks array contains no elements  Somehow occured while working on android*/}


            //This was noticed only in android the layout was not invoked on the LayoutChildren.
            //Hence added this as an exception
            if (!_windowsPlatform)
            {
                // _forceLayoutChildren is set only for this call, while _forcedLayout is left set
                // for the rest of the class to read.
                _forceLayoutChildren = true;
                _forcedLayout = true;
                LayoutChildren(0, 0, Width, Height);
                _forceLayoutChildren = false;
            }
            // LastSubSectionsHeight is reset only after the awaited animations and the forced
            // layout have finished.
            Header.LastSubSectionsHeight = 0;
        }

        /// <summary>
        /// Runs the tap on a sub-section. subSectionSender may be null, in which case only the
        /// headers, frames and content move. secondSelected tells whether a second-level item was
        /// already chosen. _busyRoll and Header.AnimatingNewSection stay set until the end of the
        /// method.
        /// </summary>
        private async Task AnimateSubSectionClick(SubSectionStickyHeaderControl subSectionSender, StickyHeaderViewModelBase.Section selectedSubSection, bool secondSelected, bool enableAnimations = true)
        {
            Header.AnimatingNewSection = true;
            var taskCollection = new List<Task>();
            _busyRoll = true;
            // position starts at the selected section's width. The loop over the selected
            // sub-sections advances it, and the sender's final width, Width - position, is taken
            // from it.
            var position = GetSelectedSectionWidth();
            if (secondSelected)
            {
                _heightOfHeader = Header.ControlOneRowMaxHeight;
            }
            // translationLenght is how far the tapped control slides sideways, and its sign later
            // chooses the direction of the off-screen offsets. Left-to-right without a second
            // selection, it equals selected width minus sender X: 120 - 300 = -180. Right-to-left,
            // it is -X, which slides the control to x = 0.
            var translationLenght = 0;
            if (subSectionSender != null)
            {
                if (secondSelected)
                {
                    // With a second selection, the widths of the already selected sub-sections are
                    // added, so the sender lines up after the last of them.
                    translationLenght = _isRightToLeft ? -(int)subSectionSender.X : (int)(GetSelectedSectionWidth() + Header.SelectedSubSections.Sum(subSectionStickyHeaderControl => subSectionStickyHeaderControl.ControlSize.Width) - subSectionSender.X);
                }
                else
                {
                    translationLenght = _isRightToLeft ? -(int)subSectionSender.X : (int)(GetSelectedSectionWidth() - subSectionSender.X);
                }
            }

            if (Header.SelectedSubSections.Count > 0 && !secondSelected && !_isRightToLeft)
            {
                // The value is increased by half the width of the last selected sub-section, and
                // the result is truncated to int.
                translationLenght += (int)Header.SelectedSubSections.ElementAt(Header.SelectedSubSections.Count - 1).Width / 2;
            }

            // The tapped item's children become new header controls. When the navigation level is
            // Fourth, or no section is given, this is null and counts as zero new controls.
            var newSubSections = CurrentNavigationLevel == NavigationLevel.Fourth || selectedSubSection == null ? null : selectedSubSection.SubSections.Select(subSection => subSection.ToControl(false)).ToList();

            Header.LayoutShadows(Width, Header.Height);
            if ((newSubSections != null) && newSubSections.Count > 0)
            {
                // Branch for an item that has children: the header collapses to one row before the
                // full-size layout runs.
                Header.SelectedSection(_lastSelectedHeader);
                {
                    Header.Layout(new Rectangle(Header.X, Header.Y, Width, Header.ControlOneRowMaxHeight), SafeArea);
                    // On screens wider than MinimumTabletWidth, the children go to the side list
                    // instead. The list is emptied so that no header row is added for them.
                    if (Width > MinimumTabletWidth)
                    {
                        _isSubSectionsHidden = true;
                        Header.SubSectionsHeight = 0;
                        SideList.SubSection = selectedSubSection.SubSections;
                        newSubSections = new List<SubSectionStickyHeaderControl>();
                    }
                    else
                    {
                        _isSubSectionsHidden = false;
                        if (subSectionSender != null)
                        {
                            subSectionSender.Selected = true;
                        }
                    }

                    // Awaited so that the sections have finished moving before the header row
                    // count and heights are reset.
                    await LayoutFullSizeStickyHeader(true, enableAnimations);

                    _heightOfHeader = Header.ControlOneRowMaxHeight;
                    Header.SectionRowCount = 1;
                    Header.SubSectionsHeight = 0;
                    if (NoSecondNavigationLevel)
                    {
                        newSubSections = new List<SubSectionStickyHeaderControl>();
                    }
                    // The new row is passed a full-width offset whose sign is the opposite of
                    // translationLenght. A positive slide gives -Width, and zero or negative gives
                    // +Width.
                    if (translationLenght > 0)
                        AddSubSectionSections(newSubSections, -(int)Width, true);
                    else
                        AddSubSectionSections(newSubSections, (int)Width, true);
                }
            }
            else
            {
                // Leaf branch: with no children to show, the header collapses to one row and every
                // section except the selected one is hidden.
                Header.Layout(new Rectangle(Header.X, Header.Y, Width, Header.ControlOneRowMaxHeight), SafeArea);

                await LayoutFullSizeStickyHeader(true, enableAnimations);

                foreach (var section in Header.Sections)
                {
                    if (section != _lastSelectedHeader)
                    {
                        section.IsVisible = false;
                    }
                }
                _isSubSectionsHidden = true;
                Header.SubSectionsHeight = 0;
                Header.LastSubSectionsHeight = 0;

                // toX and shadowX always have opposite signs. For example, with Width 400 and a
                // positive translation, the temporary frame starts at -400 and the later +400 move
                // brings it to x = 0. A translation of zero or less starts it at +400 and moves it
                // by -400.
                var toX = translationLenght > 0 ? -(int)Width : (int)Width;
                //Layout a frame on top bottom left or right and wait for shadow animation to finish before removing it
                Header.TempShadowFrame.Layout(new Rectangle(toX, -Header.Y, Math.Abs(toX), Header.ControlOneRowMaxHeight + AppConstants.ShadowSize));
            }

            // shadowX is the full-width sideways shift that both shadow frames receive and that
            // carries the sub-sections that were not tapped off screen.
            var shadowX = translationLenght > 0 ? (int)Width : -(int)Width;

            // With a second selection, the selected sub-sections are packed in a row from position
            // at their current Y. Otherwise they are placed at the selected header's width, at the
            // top edge.
            foreach (var control in Header.SelectedSubSections)
            {
                if (enableAnimations)
                    taskCollection.Add(secondSelected
                        ? LayoutHelper.LayoutTo(control, GetBounds(position, control.Y, control.ControlSize.Width, control.Height),
                            _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token)
                        : LayoutHelper.LayoutTo(control, GetBounds(_lastSelectedHeader.Width, -Header.Y, control.ControlSize.Width, control.Height),
                            _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                else
                    control.Layout(secondSelected
                        ? GetBounds(position, control.Y, control.ControlSize.Width, control.Height)
                        : GetBounds(_lastSelectedHeader.Width, -Header.Y, control.ControlSize.Width, control.Height));

                position += (int)control.ControlSize.Width;
            }

            // Every sub-section first slides by translationLenght. The tapped one then drops so
            // its bottom lines up with the selected header's bottom, and the others slide the rest
            // of the way to shadowX.
            foreach (var subSectionStickyHeaderControl in Header.SubSections)
            {
                if (subSectionStickyHeaderControl == null) continue;
                if (subSectionStickyHeaderControl == subSectionSender)
                {
                    // The continuation reads X after the first move has finished, so it uses the
                    // already translated X. It runs on the captured UI synchronization context,
                    // and Unwrap makes the queued task finish only when the second animation ends.
                    if (enableAnimations)
                        taskCollection.Add(LayoutHelper.LayoutTo(subSectionStickyHeaderControl,
                            new Rectangle(subSectionStickyHeaderControl.X + translationLenght, subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width, subSectionStickyHeaderControl.Height),
                            _rollAnimLength, Easing.CubicIn, _cancellationTokenSource.Token).ContinueWith(e => LayoutHelper.LayoutTo(subSectionStickyHeaderControl,
                            new Rectangle(subSectionStickyHeaderControl.X, _lastSelectedHeader.Y + _lastSelectedHeader.Height - subSectionStickyHeaderControl.Height, subSectionStickyHeaderControl.Width, subSectionStickyHeaderControl.Height),
                            _rollAnimLength, Easing.CubicOut, _cancellationTokenSource.Token), TaskScheduler.FromCurrentSynchronizationContext()).Unwrap());
                    else
                        subSectionStickyHeaderControl.Layout(new Rectangle(subSectionStickyHeaderControl.X + translationLenght,
                            _lastSelectedHeader.Y + _lastSelectedHeader.Height - subSectionStickyHeaderControl.Height, subSectionStickyHeaderControl.Width,
                            subSectionStickyHeaderControl.Height));
                }
                else
                {
                    // The two moves add up to shadowX. For example, with translation -180 and
                    // shadowX -400, the control moves by -180 and then by -220.
                    if (enableAnimations)
                        taskCollection.Add(LayoutHelper.LayoutTo(subSectionStickyHeaderControl,
                            new Rectangle(subSectionStickyHeaderControl.X + translationLenght, subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width, subSectionStickyHeaderControl.Height),
                            _rollAnimLength, Easing.CubicIn, _cancellationTokenSource.Token).ContinueWith(e => LayoutHelper.LayoutTo(subSectionStickyHeaderControl,
                            new Rectangle(subSectionStickyHeaderControl.X + (shadowX - translationLenght), subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width, subSectionStickyHeaderControl.Height),
                            _rollAnimLength, Easing.CubicOut, _cancellationTokenSource.Token), TaskScheduler.FromCurrentSynchronizationContext()).Unwrap());
                    else
                        subSectionStickyHeaderControl.Layout(new Rectangle(subSectionStickyHeaderControl.X + translationLenght + (shadowX - translationLenght),
                            subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width,
                            subSectionStickyHeaderControl.Height));
                }
            }

            // Both shadow frames move by shadowX over a fixed 800 ms, longer than the roll
            // animations.
            if (enableAnimations)
            {
                taskCollection.Add(LayoutHelper.LayoutTo(Header.ShadowFrame,
                    new Rectangle(Header.ShadowFrame.X + shadowX, Header.ShadowFrame.Y, Header.ShadowFrame.Width, Header.ShadowFrame.Height),
                    800, Easing.CubicInOut, _cancellationTokenSource.Token));

                taskCollection.Add(LayoutHelper.LayoutTo(Header.TempShadowFrame,
                    new Rectangle(Header.TempShadowFrame.X + shadowX, Header.TempShadowFrame.Y, Header.TempShadowFrame.Width, Header.TempShadowFrame.Height),
                    800, Easing.CubicInOut, _cancellationTokenSource.Token));
            }
            else
            {
                Header.ShadowFrame.Layout(new Rectangle(Header.ShadowFrame.X + shadowX, Header.ShadowFrame.Y, Header.ShadowFrame.Width, Header.ShadowFrame.Height));
                Header.TempShadowFrame.Layout(new Rectangle(Header.TempShadowFrame.X + shadowX, Header.TempShadowFrame.Y, Header.TempShadowFrame.Width, Header.TempShadowFrame.Height));
            }

            _secondSectionSelected = true;
            // On tablet widths with an empty side list, the list slides off to -SideListWidth and
            // the content widens to the full width. _currentSideListPosition records the hidden
            // offset.
            if (Width > MinimumTabletWidth && SideList.SubSection.Count == 0)
            {
                if (enableAnimations)
                {
                    taskCollection.Add(LayoutHelper.LayoutTo(SideList,
                    GetBounds(-SideListWidth, Header.ControlOneRowMaxHeight, SideListWidth, Height - Header.ControlOneRowMaxHeight), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                    taskCollection.Add(LayoutHelper.LayoutTo(_content,
                    GetBounds(0, _content.Y, Width, _content.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                }
                else
                {
                    SideList.Layout(GetBounds(-SideListWidth, Header.ControlOneRowMaxHeight, SideListWidth, Height - Header.ControlOneRowMaxHeight));
                    _content.Layout(GetBounds(0, _content.Y, Width, _content.Height));
                }

                _currentSideListPosition = -SideListWidth;
            }
            try

            {
                // The first batch is awaited so that the sender's bounds and position are final
                // before it is resized.
                await Task.WhenAll(taskCollection);
                await Task.Delay(1); // Solves strange android bug where view is scrolled slightly

            }
            catch (InvalidOperationException e) { /* catch InvalidOperationException: The tasks array contains no elements  Somehow occured while working on android*/}

            // The list is not cleared, so tasks that already finished are awaited again below and
            // return at once. The sender is stretched to fill the width after position: one row at
            // the top with a second selection, or full header height at the selected header's Y
            // otherwise.
            if (subSectionSender != null)
            {
                if (enableAnimations)
                {
                    taskCollection.Add(secondSelected
                        ? LayoutHelper.LayoutTo(subSectionSender,
                            new Rectangle(subSectionSender.X, 0 - Header.Y, Width - position, Header.ControlOneRowMaxHeight),
                            _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token)
                        : LayoutHelper.LayoutTo(subSectionSender,
                            new Rectangle(subSectionSender.X, _lastSelectedHeader.Y, Width - position, Header.ControlMaxHeight),
                            200, Easing.CubicInOut, _cancellationTokenSource.Token));
                }
                else
                {
                    subSectionSender.Layout(!secondSelected
                        ? new Rectangle(subSectionSender.X, _lastSelectedHeader.Y, Width - position, Header.ControlMaxHeight)
                        : new Rectangle(subSectionSender.X, 0 - Header.Y, Width - position, Header.ControlOneRowMaxHeight));
                }
            }

            // Other sections are hidden again when there is no second selection, which also covers
            // the branch that had children.
            if (!secondSelected)
            {
                foreach (var section in Header.Sections)
                {
                    if (section != _lastSelectedHeader)
                    {
                        section.IsVisible = false;
                    }
                }
            }

            // The sender is added to the selected list and the header children only after the
            // layout loops above, so these loops did not place it during this call.
            if (subSectionSender != null)
            {
                subSectionSender.Selected = true;
                Header.SelectedSubSections.Add(subSectionSender);

                Header.Children.Add(subSectionSender);
            }

            // On tablet widths with items in the side list, the list slides to x = 0 and
            // _currentSideListPosition becomes 0.
            if (Width > MinimumTabletWidth && SideList.SubSection.Count > 0)
            {
                if (enableAnimations)
                    taskCollection.Add(LayoutHelper.LayoutTo(SideList,
                    GetBounds(0, Header.ControlOneRowMaxHeight, SideListWidth, Height - Header.ControlOneRowMaxHeight), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                else
                    SideList.Layout(GetBounds(0, Header.ControlOneRowMaxHeight, SideListWidth, Height - Header.ControlOneRowMaxHeight));
                _currentSideListPosition = 0;
            }

            // The content starts at SideListWidth + _currentSideListPosition, which is 0 when the
            // list is hidden (250 + -250) and SideListWidth when it is shown. Its top sits below
            // one header row and the sub-section rows, raised by the buffer height.
            var bufferHeight = _buffer.Height;
            if (enableAnimations)
                taskCollection.Add(LayoutHelper.LayoutTo(_content, GetBounds(SideListWidth + _currentSideListPosition,
                        Header.ControlOneRowMaxHeight + Header.SubSectionsHeight - bufferHeight,
                        Width - (SideListWidth + _currentSideListPosition),
                        Height - (Header.ControlMaxHeight + Header.SubSectionsHeight - bufferHeight))
                    , _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
            else
                _content.Layout(GetBounds(SideListWidth + _currentSideListPosition,
                        Header.ControlOneRowMaxHeight + Header.SubSectionsHeight - bufferHeight,
                        Width - (SideListWidth + _currentSideListPosition),
                        Height - (Header.ControlMaxHeight + Header.SubSectionsHeight - bufferHeight)));

            try
            {
                await Task.WhenAll(taskCollection);
            }
            catch (InvalidOperationException e) { /* catch InvalidOperationException: The tasks array contains no elements  Somehow occured while working on android*/}

            // Cleanup after the last batch. The last nrOfSubSections entries of Header.SubSections
            // are treated as the newly added row and kept.
            Header.AnimatingNewSection = false;
            var nrOfSubSections = newSubSections?.Count ?? 0;
            var subSections = Header.SubSections.ToList();
            // Only earlier entries that are not selected are removed, walking backwards so
            // removals do not shift indices still to be visited. For example, with 7 entries and 3
            // new ones, indices 3 down to 0 are checked.
            for (var i = subSections.Count - nrOfSubSections - 1; i > -1; i--)
            {
                if (!subSections[i].Selected)
                    Header.Children.Remove(subSections[i]);
            }
            if (secondSelected)
            {
                Header.SubSectionsHeight = 0;
            }
            // Hide subsections, we did not animate these as we want the old subsections to be visible so a user can go back to a section with subsections
            Header.ForceSingleSection = true;
            Header.SelectedSection(_lastSelectedHeader);
            Header.LayoutShadows(Header.Width, Header.ControlMaxHeight + Header.SubSectionsHeight);

            // _busyRoll is cleared before the synthetic scroll so the handler is not held back by
            // a roll still marked as running.
            _busyRoll = false;

            // A zero scroll event makes the scroll-dependent layout recompute from the new header
            // sizes.
            ScrollerOnScrolled(this, new ScrolledEventArgs(0, 0));
        }
    }
}
