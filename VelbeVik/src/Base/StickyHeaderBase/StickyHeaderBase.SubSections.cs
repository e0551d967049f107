/*
 * Slides newly added sub-section rows into the sticky header, places content views under the
 * header and collapses sub-sections to one row. AnimateNewSubSection positions the temporary
 * shadow frame one width to the right, then moves both shadow frames and every sub-section left by
 * that width, either animated or by direct layout. Animated LayoutTo calls share
 * _cancellationTokenSource, which CancelLayoutTo cancels, disposes and replaces with a fresh one.
 * GetBounds mirrors positions horizontally for right-to-left layouts.
 */
using VelbeVik.Controls;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.StickyHeader;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;
namespace VelbeVik.Base.StickyHeaderBase
{
    public abstract partial class StickyHeaderBase<T> : BindableContextBaseCustom<T>, IStickyHeaderContainer where T : StickyHeaderViewModelBase
    {
        private async Task AnimateNewSubSection(IReadOnlyList<SubSectionStickyHeaderControl> newSubSections, int width, bool enableAnimations = true)
        {
            // Sizes ShadowFrame from the header height before the new sub-sections are added.
            Header.ShadowFrame.Layout(GetBounds(0, 0, this.Width, _heightOfHeader + Header.SubSectionsHeight + AppConstants.ShadowSize));
            // Stays true until every move has finished.
            Header.AnimatingNewSection = true;

            AddSubSectionSections(newSubSections, width, true);

            // Picks up the header height after the new sub-sections are added.
            _heightOfHeader = Header.ControlMaxHeight;

            var finalTempShadowFrameHeight = _heightOfHeader + Header.SubSectionsHeight + AppConstants.ShadowSize;
            // With a second navigation level, the temporary frame reaches the last row's bottom
            // plus shadow; e.g. Y 60, Height 40, shadow 4 gives 104.
            if (Header.SubSections.Count > 0 && !NoSecondNavigationLevel)
            {
                var lastSubSection = Header.SubSections.LastOrDefault();
                if (lastSubSection != null)
                    finalTempShadowFrameHeight = lastSubSection.Y + lastSubSection.Height + AppConstants.ShadowSize;
            }

            // Starts off to the right by width; the moves below bring it to x 0 while ShadowFrame
            // leaves to the left.
            Header.TempShadowFrame.Layout(new Rectangle(width, 0, this.Width, finalTempShadowFrameHeight));

            var taskList = new List<Task>();
            if (enableAnimations)
            {
                taskList.Add(Header.ShadowFrame.LayoutTo(new Rectangle(Header.ShadowFrame.X - width, Header.ShadowFrame.Y, Header.ShadowFrame.Width, Header.ShadowFrame.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
                taskList.Add(Header.TempShadowFrame.LayoutTo(new Rectangle(0, 0, this.Width, Header.TempShadowFrame.Height), _rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
            }
            else
            {
                Header.ShadowFrame.Layout(new Rectangle(Header.ShadowFrame.X - width, Header.ShadowFrame.Y, Header.ShadowFrame.Width, Header.ShadowFrame.Height));
                Header.TempShadowFrame.Layout(new Rectangle(0, 0, this.Width, Header.TempShadowFrame.Height));
            }

            // Iterates over a copy of SubSections.
            foreach (var subSectionStickyHeaderControl in Header.SubSections.ToList())
            {
                // iOS always gets a direct layout. Other platforms animate TranslationX instead of
                // changing X, so the rows keep a translation of -width.
                if (enableAnimations && Device.RuntimePlatform != Device.iOS)
                {
                    taskList.Add(subSectionStickyHeaderControl.TranslateTo(-width, 0, _rollAnimLength, Easing.CubicInOut));
                }
                else
                {
                    subSectionStickyHeaderControl.Layout(new Rectangle(subSectionStickyHeaderControl.X - width, subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width, subSectionStickyHeaderControl.Height));
                }
            }

            // With animations off no task is added, so this completes at once.
            await Task.WhenAll(taskList);
            Header.AnimatingNewSection = false;
        }

        protected Rectangle GetBounds(double x, double y, double width, double height)
        {
            // Right-to-left mirrors the left edge; e.g. Width 400, x 10, width 100 gives left 290.
            // All values are rounded.
            return _isRightToLeft
                ? new Rectangle(Math.Round(this.Width - x - width), Math.Round(y), Math.Round(width), Math.Round(height))
                : new Rectangle(Math.Round(x), Math.Round(y), Math.Round(width), Math.Round(height));
        }

        private void CancelLayoutTo()
        {
            // Cancels running animations that use the old token before a new source replaces it.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        private void OnSectionTapped(object sender, EventArgs args)
        {
            // Runs SectionClicked on the main thread without the handler waiting for it.
            Device.BeginInvokeOnMainThread(async () => await SectionClicked(sender));
        }

        private async Task SetContent(ContentView content, bool setOnlyContentViewModel = false)
        {
            SetContentViewModel(content);

            // The view model is set either way; this path skips all layout changes.
            if (setOnlyContentViewModel)
                return;

            _forcedLayout = true;
            MainLayout.Children.Insert(1, content);

            var bounds = Header.Bounds;
            var heightForHeader = bounds.Bottom;
            // Fills the space below the header; e.g. header bottom 120, page height 800 gives
            // height 680.
            content.Layout(GetBounds(_content.X, heightForHeader, _content.Width, this.Height - heightForHeader));

            if (_windowsPlatform) // Bug beim Setzen von Bounds mit zusätzlicher Row
                await Task.Delay(1);

            // The previous content is removed only after the new one is inserted and laid out.
            if (_modalView != null)
                MainLayout.Children.Remove(_modalView);

            _modalView = content;

            _forcedLayout = false;
            this.LayoutChildren(0, 0, this.Width, this.Height);
        }

        private Task<bool> CollapseSubSection(SubSectionStickyHeaderControl subSectionStickyHeaderControl)
        {
            // Animates only the height to one row over 200 ms, cancellable through CancelLayoutTo.
            return subSectionStickyHeaderControl.LayoutTo(new Rectangle(subSectionStickyHeaderControl.X, subSectionStickyHeaderControl.Y, subSectionStickyHeaderControl.Width, Header.ControlOneRowMaxHeight), 200, Easing.CubicInOut, _cancellationTokenSource.Token);
        }
    }
}
