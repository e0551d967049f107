/*
 * Drives the sticky header container to a given navigation level in code, then lays the header
 * back out to its full extent. SetNavigationLevel either hands the second level to the section
 * animation or context, or walks up the element's parent chain to find the matching section and
 * subsection. It then selects that section, hides the other sections and appends the subsection as
 * a header breadcrumb. On widths above MinimumTabletWidth it shows the deeper items in the side
 * list; on narrower widths it shows them as a subsection row, then runs the view model's content
 * or third-level command. LayoutContainerToBoundaries gathers animations, or lays out directly,
 * for sections, subsections and the shadow, awaits them and forces a child layout. Both methods
 * share _heightOfHeader, _lastSelectedHeader, _secondSectionSelected and
 * Header.SelectedSubSections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.StickyHeader;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelbeVik.Base.StickyHeaderBase
{
    public abstract partial class StickyHeaderBase<T> : BindableContextBaseCustom<T>, IStickyHeaderContainer where T : StickyHeaderViewModelBase
    {
        /// <summary>
        /// The container's jump without animations is this jump to the element's level.
        /// </summary>
        public Task NavigateWithoutAnimations(NavigationElement navigationElement, NavigationLevel level) => SetNavigationLevel(navigationElement, level);

        /// <summary>
        /// Only the non-second branch sets CurrentNavigationLevel; the Second branch only selects
        /// or animates sections and leaves it to the called helpers.
        /// </summary>
        public async Task SetNavigationLevel(NavigationElement navigationElement, NavigationLevel level)
        {
            if (level == NavigationLevel.Second)
            {
                // With multiselection, every header section whose Guid is in
                // Context.SelectedSections is flagged selected; Guids with no header control are
                // skipped.
                if (Context.MultiselectionEnabled)
                {
                    foreach (var selectedSection in Context.SelectedSections)
                    {
                        var firstOrDefault = Header.Sections.FirstOrDefault(x => x.Guid == selectedSection.Guid);
                        if (firstOrDefault != null)
                        {
                            firstOrDefault.IsSelected = true;
                        }
                    }

                    ContextShowSecondLevel();
                }
                else
                {
                    // Single selection drops any multiselection state, then finds the section from
                    // the element's grandparent name and maps it to its header control by Guid.
                    Context.SelectedSections?.Clear();
                    var senderGuid = Context.Sections.FirstOrDefault(x => x.Element.Name == navigationElement.Parent.Parent.Name)?.Guid;
                    var sectionSender = Header.Sections?.FirstOrDefault(x => x.Guid == senderGuid);
                    // When no header control matches, the second level is shown without the
                    // section animation.
                    if (sectionSender != null)
                    {
                        await AnimateNewSection(sectionSender, true);
                    }
                    else
                    {
                        ContextShowSecondLevel();
                    }
                }
            }
            else
            {
                // The loop climbs one extra parent for each enum step from level down to Product.
                // With level Product it runs once, so the second-level element is
                // navigationElement.Parent.Parent.
                var secondLevelNavigationElement = navigationElement.Parent;
                CurrentNavigationLevel = level;
                for (var x = level; x >= NavigationLevel.Product; x--)
                {
                    secondLevelNavigationElement = secondLevelNavigationElement.Parent;
                }

                // Sections are matched by element name; if none matches, nothing below runs and
                // the header is left as it was.
                var contextSection = Context.Sections.FirstOrDefault(s => s.Element.Name == secondLevelNavigationElement.Name);
                if (contextSection != null)
                {
                    Context.SelectedSection = contextSection;
                    foreach (var section in Header.Sections)
                    {
                        if (section.Guid == contextSection.Guid)
                        {
                            // The chosen section moves to x 0 and, on widths above
                            // MinimumTabletWidth, takes SideListWidth so it lines up with the side
                            // list laid out below.
                            section.Layout(GetBounds(0, section.Y, Width > MinimumTabletWidth ? SideListWidth : section.Width, section.Height));
                            // This sets rather than toggles, so calling this twice for the same
                            // section leaves it selected.
                            section.IsSelected = true;
                            Header.SelectedSection(section);
                            _lastSelectedHeader = section;
                        }
                        else
                        {
                            // Every other section is placed just above the top edge at y = -Height
                            // and hidden, leaving only the selected section in the header row.
                            section.Layout(GetBounds(section.X, -section.Height, section.Width, section.Height));
                            section.IsVisible = false;
                        }
                    }

                    // This climbs the same number of parents from navigationElement itself, so it
                    // lands one level below the second-level element on the same path; for level
                    // Product it is navigationElement.Parent.
                    var thirdLevelSection = navigationElement;
                    for (var x = level; x >= NavigationLevel.Product; x--)
                    {
                        thirdLevelSection = thirdLevelSection.Parent;
                    }

                    var thirdLevelContentKey = thirdLevelSection.ContentKey;

                    // Subsections are matched by ContentKey, not by name as sections are.
                    var contextSubSection =
                        contextSection.SubSections.FirstOrDefault(s => s.Element.ContentKey == thirdLevelContentKey);

                    if (contextSubSection != null)
                    {
                        var subSection = contextSubSection.ToControl();
                        // The new control joins the header's visual children and the breadcrumb
                        // list; _secondSectionSelected lets LayoutContainerToBoundaries take its
                        // collapsed branch.
                        Header.Children.Add(subSection);

                        // Handled as every other subsection click. The returned task is not
                        // awaited, so exceptions raised after its first await are not observed here.
                        subSection.ClickEvent += (sender, e) =>
                        {
                            SubSectionClicked(sender, true);
                        };

                        Header.SelectedSubSections.Add(subSection);
                        _secondSectionSelected = true;

                        var subSections = contextSubSection.SubSections;
                        // A null list skips all remaining layout and commands, so no content is
                        // shown for that subsection.
                        if (subSections != null)
                        {
                            StickyHeaderViewModelBase.Section lastSubSubsection = null;

                            var currentThirdLevelContentKey = string.Empty;

                            // This picks the element one level below the subsection on the same
                            // path: navigationElement for Product, its parent for SubProduct and
                            // its grandparent for SubSubProduct.
                            switch (level)
                            {
                                case NavigationLevel.Product:
                                    currentThirdLevelContentKey = navigationElement.ContentKey;
                                    break;
                                case NavigationLevel.SubProduct:
                                    currentThirdLevelContentKey = navigationElement.Parent.ContentKey;
                                    break;
                                case NavigationLevel.SubSubProduct:
                                    currentThirdLevelContentKey = navigationElement.Parent.Parent.ContentKey;
                                    break;
                            }

                            foreach (var section in contextSubSection.SubSections)
                            {
                                // If several entries share the key, each is flagged Selected and
                                // the last one becomes lastSubSubsection.
                                if (section.Element.ContentKey == currentThirdLevelContentKey)
                                {
                                    lastSubSubsection = section;
                                    section.Selected = true;
                                }
                            }

                            // The header starts at one row; the branches below add the subsection
                            // row height where a row is shown.
                            _heightOfHeader = Header.ControlOneRowMaxHeight;

                            if (subSections.Any())
                            {
                                // On wide screens the deeper items go to the side list pinned
                                // under the header, and the content is shifted right by
                                // SideListWidth and narrowed by the same amount, keeping its
                                // current height.
                                if (Width > MinimumTabletWidth)
                                {
                                    SideList.SubSection = subSections;

                                    _currentSideListPosition = 0;
                                    SideList.Layout(GetBounds(0, _heightOfHeader, SideListWidth, Height - _heightOfHeader));
                                    _content.Layout(GetBounds(SideListWidth, _heightOfHeader, _content.Width - SideListWidth,
                                        _content.Height));

                                    // The side list replaces the header's subsection row, so that
                                    // row's height is zeroed and the header stays one row tall.
                                    Header.SubSectionsHeight = 0;
                                    Header.SectionRowCount = 1;
                                    _heightOfHeader = Header.ControlOneRowMaxHeight;

                                    _isSubSectionsHidden = true;
                                }
                                else
                                {
                                    // On narrow screens with a matching item, only that item is
                                    // shown in the subsection row, already selected.
                                    if (lastSubSubsection != null)
                                    {
                                        var tempContextSubSection = lastSubSubsection.ToControl();
                                        _lastSelectedSubSection = tempContextSubSection;
                                        tempContextSubSection.Selected = true;

                                        Header.SectionRowCount = 1;
                                        // AddSubSectionSections sets Header.SubSectionsHeight,
                                        // which the next line reads to grow the header height.
                                        AddSubSectionSections(new List<SubSectionStickyHeaderControl> { tempContextSubSection }, 0, true);

                                        _heightOfHeader = Header.ControlOneRowMaxHeight + Header.SubSectionsHeight;
                                        _isSubSectionsHidden = false;
                                    }
                                    else
                                    {
                                        // Without a match, every deeper item is shown and the
                                        // newest breadcrumb is marked selected instead.
                                        var listOfControls = subSections.Select(section => section.ToControl()).ToList();
                                        var lastSubSection = Header.SelectedSubSections
                                            .LastOrDefault();
                                        if (lastSubSection != null)
                                        {
                                            lastSubSection.Selected = true;
                                            _lastSelectedSubSection = lastSubSection;
                                        }

                                        Header.SectionRowCount = 1;
                                        AddSubSectionSections(listOfControls, 0, true);

                                        _heightOfHeader = Header.ControlOneRowMaxHeight + Header.SubSectionsHeight;
                                        _isSubSectionsHidden = false;
                                    }

                                    // Content is placed directly under the grown header and takes
                                    // the remaining height.
                                    _content.Layout(GetBounds(0, _heightOfHeader, _content.Width, Height - _heightOfHeader));
                                }
                            }
                            else
                            {
                                // An empty list collapses the header to one row with no subsection
                                // row and content filling the rest.
                                Header.SubSectionsHeight = 0;
                                Header.SectionRowCount = 1;
                                _heightOfHeader = Header.ControlOneRowMaxHeight;

                                _isSubSectionsHidden = true;
                                _content.Layout(GetBounds(0, _heightOfHeader, _content.Width, Height - _heightOfHeader));
                            }

                            // Breadcrumbs start right of the selected section; SideListWidth is
                            // the fallback when no header section was matched.
                            var lastHeader = _lastSelectedHeader;
                            var width = lastHeader?.Width ?? SideListWidth;

                            var nextX = width;
                            // All breadcrumbs but the last take their measured width side by side.
                            // For example, a section 120 wide and a first breadcrumb measuring 80
                            // put the last breadcrumb at x 200.
                            for (var i = 0; i < Header.SelectedSubSections.Count - 1; ++i)
                            {
                                var selectedSubSection = Header.SelectedSubSections[i];
                                var sizeOfSubSection =
                                    selectedSubSection.Measure(Width - nextX, Header.ControlOneRowMaxHeight).Request;
                                selectedSubSection.Layout(GetBounds(nextX, 0, sizeOfSubSection.Width,
                                    Header.ControlOneRowMaxHeight));
                                nextX += (int)sizeOfSubSection.Width;
                            }

                            var lastSubSectionControl = Header.SelectedSubSections.LastOrDefault();
                            // The last breadcrumb takes all remaining width to the right edge;
                            // with no breadcrumbs nothing is laid out.
                            lastSubSectionControl?.Layout(GetBounds(nextX, 0, Width - nextX, Header.ControlOneRowMaxHeight));

                            _lastSelectedSubSection = null;
                            // A matched deeper item opens its content directly; otherwise the view
                            // model shows the third level for navigationElement.
                            _selectedProduct = lastSubSubsection?.Element;
                            if (_selectedProduct != null)
                            {
                                Context.ShowContentCommand.Execute(_selectedProduct);
                            }
                            else
                            {
                                Context.ShowThirdLevelCommand.Execute(navigationElement);
                            }

                            // The side list's remembered selection follows the matched item, or
                            // null when none matched.
                            _lastSideListItemSelected = lastSubSubsection;

                            // For Product and SubProduct, the current product line view is also
                            // told which sub-product to select, and its view model's
                            // ShowProductCommand runs if it is a DelegateCommand.
                            if (level == NavigationLevel.Product || level == NavigationLevel.SubProduct)
                            {
                                (CurrentView as BaseProductLineView)?.SelectSubProduct(navigationElement);

                                if ((CurrentView.BindingContext as ProductLineViewModel)?.ShowProductCommand is DelegateCommand productCommand)
                                {
                                    productCommand.Execute(navigationElement);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The header height is reset to its full ControlMaxHeight, and all layout moves are
        /// collected so they can run together.
        /// </summary>
        public async Task LayoutContainerToBoundaries(bool enableAnimations, bool moveSections)
        {
            _heightOfHeader = Header.ControlMaxHeight;
            var rolloutAnimations = new List<Task>();
            // In this branch only the remembered selected section is moved; it is drawn up by
            // Header.Y and widened by the left safe area.
            if (_secondSectionSelected && NoSecondNavigationLevel)
            {
                if (enableAnimations)
                {
                    rolloutAnimations.Add(LayoutHelper.LayoutTo(_lastSelectedHeader,
                        GetBounds(0, -Header.Y, _lastSelectedHeader.Width + Header.SafeArea.Left, _lastSelectedHeader.Height),
                        _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));

                }
                else
                {
                    _lastSelectedHeader.Layout(
                        GetBounds(0, -Header.Y, _lastSelectedHeader.Width + Header.SafeArea.Left, _lastSelectedHeader.Height));
                }
            }
            else if (moveSections)
            {
                // Sections move only when moveSections is set and the collapsed single-section
                // branch above did not apply.
                foreach (var section in Header.Sections)
                {
                    if (section == _lastSelectedHeader)
                    {
                        // The selected section keeps only the left safe-area inset and moves up by
                        // Header.Y, taking the width given by GetSelectedSectionWidth.
                        section.SafeArea = new SafeArea(Header.SafeArea.Left, 0, 0, 0);
                        if (enableAnimations)
                        {
                            rolloutAnimations.Add(LayoutHelper.LayoutTo(section, GetBounds(0, -Header.Y, GetSelectedSectionWidth(), section.Height),
                                _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        }
                        else
                        {
                            section.Layout(GetBounds(0, -Header.Y, GetSelectedSectionWidth(), section.Height));
                        }
                    }
                    else if (section.Y >= 0)
                    {
                        // Only sections still at or below the top edge are pushed up out of view;
                        // ones already off-screen are left where they are.
                        if (enableAnimations)
                        {
                            rolloutAnimations.Add(LayoutHelper.LayoutTo(section,
                                new Rectangle(section.X, -section.Height, section.Width, section.Height),
                                _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                        }
                        else
                        {
                            section.Layout(new Rectangle(section.X, -section.Height, section.Width, section.Height));
                        }
                    }
                }
            }

            if (enableAnimations)
            {
                // Breadcrumbs are reset to one row's height; the animated form uses a fixed 200 ms
                // instead of _rollAnimLength.
                rolloutAnimations.AddRange(Header.SelectedSubSections.Select(subSectionStickyHeaderControl => LayoutHelper.LayoutTo(subSectionStickyHeaderControl, new Rectangle(subSectionStickyHeaderControl.X, subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width, Header.ControlOneRowMaxHeight), 200u, Easing.CubicInOut, _cancellationTokenSource.Token)));
            }
            else
            {
                foreach (var subSectionStickyHeaderControl in Header.SelectedSubSections)
                {
                    subSectionStickyHeaderControl.Layout(new Rectangle(subSectionStickyHeaderControl.X, subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width, Header.ControlOneRowMaxHeight));
                }
            }

            // Subsections are restacked in rows below the full header. A new row starts whenever a
            // control's Y differs from the one before it, and every row after the first adds
            // SubSectionHeight.
            var originalHeaderHeight = Header.ControlMaxHeight;
            // PositiveInfinity makes the first control always count as a change, so it opens the
            // first row without adding height.
            var previousY = double.PositiveInfinity;
            var isFirstRow = true;
            foreach (var subSectionStickyHeaderControl in Header.SubSections)
            {
                // For example, with ControlMaxHeight 100, SubSectionHeight 30 and controls at Y
                // 40, 40, 80, they are placed at 100, 100 and 130.
                if (previousY != subSectionStickyHeaderControl.Y)
                {
                    if (!isFirstRow)
                    {
                        previousY = subSectionStickyHeaderControl.Y;
                        originalHeaderHeight += SubSectionHeight;
                    }
                    else
                    {
                        isFirstRow = false;
                        previousY = subSectionStickyHeaderControl.Y;
                    }
                }

                if (enableAnimations)
                {
                    rolloutAnimations.Add(LayoutHelper.LayoutTo(subSectionStickyHeaderControl, new Rectangle(subSectionStickyHeaderControl.X, originalHeaderHeight, subSectionStickyHeaderControl.Width, subSectionStickyHeaderControl.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                }
                else
                {
                    subSectionStickyHeaderControl.Layout(new Rectangle(subSectionStickyHeaderControl.X, originalHeaderHeight, subSectionStickyHeaderControl.Width, subSectionStickyHeaderControl.Height));
                }
            }

            if (enableAnimations)
            {
                // The shadow frame grows to cover the full header plus the subsection row and the
                // shadow itself.
                rolloutAnimations.Add(LayoutHelper.LayoutTo(Header.ShadowFrame,
                    new Rectangle(Header.ShadowFrame.X, Header.ShadowFrame.Y, Header.ShadowFrame.Width, Header.ControlMaxHeight + Header.SubSectionsHeight + AppConstants.ShadowSize),
                    _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
            }
            else
            {
                Header.ShadowFrame.Layout(new Rectangle(Header.ShadowFrame.X, Header.ShadowFrame.Y, Header.ShadowFrame.Width, Header.ControlMaxHeight + Header.SubSectionsHeight + AppConstants.ShadowSize));
            }

            // An InvalidOperationException from any collected layout is swallowed, so the forced
            // layout and reset below still run.
            try
            {
                await Task.WhenAll(rolloutAnimations);
            }
            catch (InvalidOperationException)
            {
            }

            // Outside Windows, the flags make this synchronous LayoutChildren call a forced pass;
            // only _forceLayoutChildren is cleared afterwards, and _forcedLayout stays set.
            if (!_windowsPlatform)
            {
                _forceLayoutChildren = true;
                _forcedLayout = true;
                LayoutChildren(0, 0, Width, Height);
                _forceLayoutChildren = false;
            }

            // LastSubSectionsHeight is zeroed only after every layout above has finished.
            Header.LastSubSectionsHeight = 0;

        }
    }
}
