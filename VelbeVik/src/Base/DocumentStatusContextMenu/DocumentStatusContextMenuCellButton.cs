/*
 * Context-menu cell button that adds a row of rounded status tags next to the subtitle: internal
 * or external, downloaded or online, and update available. The constructor creates the tags. The
 * IsInternal, IsAvailableOffline and IsUpdated setters change their text, colour and membership.
 * OnGoodLayout measures the icon, title and subtitle, then places the tags from left to right
 * after the subtitle. StatusRoundFramedLabels is the shared list that decides which tags layout
 * places and in what order.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Language;
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Base.DocumentStatusContextMenu
{
    public class DocumentStatusContextMenuCellButton
        : ContextMenu.ContextMenuCellButton
    {
        public DocumentStatusContextMenuCellButton()
        {
            StatusRoundFramedLabels = new List<RoundFramedLabel>();

            // The internal/external tag exists only if an internal user is logged in when the
            // button is constructed. Otherwise _accessibilityLabel stays null and IsInternal does
            // nothing.
            if (Resolver.Resolve<IAuthenticationManager>().IsInternalUserLoggedIn)
            {
                _accessibilityLabel = new RoundFramedLabel();
                Children.Add(_accessibilityLabel);
                StatusRoundFramedLabels.Add(_accessibilityLabel);
            }

            // Added after the accessibility tag, so the layout order is accessibility, then
            // offline, then update.
            _isAvailableOfflineLabel = new RoundFramedLabel();
            Children.Add(_isAvailableOfflineLabel);
            StatusRoundFramedLabels.Add(_isAvailableOfflineLabel);

            // Created up front but not added to Children or to the tag list; the IsUpdated setter
            // adds and removes it.
            _updatesAvailabilityLabel = new RoundFramedLabel
            {
                Text = "Document_UpdateAvailable".Localize(),
                FrameColor = Colors.DravevioBlue.ToSKColor()
            };
        }

        /// <summary>
        /// When true, OnGoodLayout hides every tag, whatever the flag values are.
        /// </summary>
        public bool HideDocumentStatusTags { get; set; }

        public bool IsAvailableOffline
        {
            get => MultiSelectButton.IsAvailableOffline;
            set
            {
                MultiSelectButton.IsAvailableOffline = value;
                // Only the text changes with the flag. This tag is always in the list, so it is
                // laid out whenever tags are shown.
                _isAvailableOfflineLabel.Text = value ? "Document_Downloaded".Localize() : "Document_Online".Localize();
            }
        }

        public bool IsInternal
        {
            set
            {
                // Has no getter, so the value survives only as the tag's text and colour, and it
                // is dropped when the tag was never created.
                if (_accessibilityLabel is not null)
                {
                    _accessibilityLabel.Text = value ? "Document_Internal".Localize() : "Document_External".Localize();
                    _accessibilityLabel.FrameColor = value ? Colors.DravevioGreen.ToSKColor() : Colors.DravevioYellow.ToSKColor();
                }
            }
        }

        public bool IsUpdated
        {
            get => MultiSelectButton.IsUpdated;
            set
            {
                MultiSelectButton.IsUpdated = value;
                if (value)
                {
                    // The Contains checks mean repeated true or false assignments never add the
                    // tag twice or try to remove a tag that is absent. The tag is appended last,
                    // after the other tags.
                    if (!Children.Contains(_updatesAvailabilityLabel))
                    {
                        Children.Add(_updatesAvailabilityLabel);
                        StatusRoundFramedLabels.Add(_updatesAvailabilityLabel);
                    }
                }
                else
                {
                    if (Children.Contains(_updatesAvailabilityLabel))
                    {
                        Children.Remove(_updatesAvailabilityLabel);
                        StatusRoundFramedLabels.Remove(_updatesAvailabilityLabel);
                    }
                }
            }
        }

        // ReSharper disable once FunctionComplexityOverflow
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Falls back from the normal icon to the selected icon and then to an empty size, so a
            // button without icons still lays out.
            var imageSize = MultiSelectButton.Icon?.ImageSize ?? MultiSelectButton.SelectedIcon?.ImageSize ?? SkiaSharp.SKSize.Empty;

            // Reserves the icon width plus three spaces. For example, if StandardSpace were 4, a
            // 24-wide icon would reserve 24 + 12 = 36.
            var iconAllocation = imageSize.Width + AppConstants.StandardSpace * 3;

            // Title and subtitle are measured in the width that remains after the icon column and
            // one ButtonSize. An empty subtitle is treated as zero size.
            var titleMeasure = TitleLabel.MeasureText(width - iconAllocation - AppConstants.ButtonSize, height);
            var subtitleSize = string.IsNullOrEmpty(SubtitleLabel.Text) ? Size.Zero : SubtitleLabel.MeasureText(width - iconAllocation - AppConstants.ButtonSize, height);

            var nameDescriptionMargin = AppConstants.StandardSpace * 4;

            // Row height is the taller of the text stack and the icon, each with the margin added,
            // and never less than ButtonSize.
            var realHeight = Math.Max(titleMeasure.Height + subtitleSize.Height + nameDescriptionMargin, imageSize.Height + nameDescriptionMargin);
            realHeight = Math.Max(realHeight, AppConstants.ButtonSize);

            var titleY = (realHeight - titleMeasure.Height) / 2;

            // With a subtitle, the title sits two spaces from the top and the subtitle is
            // bottom-aligned with the same gap. Without one, the title is centred vertically.
            if (subtitleSize != Size.Zero)
            {
                titleY = AppConstants.StandardSpace * 2;
            }

            var result = new Size(iconAllocation, realHeight);

            if (shouldLayout)
            {
                MultiSelectButton.Layout(GetBounds(IconLeftMargin, 0, result.Width, result.Height));

                TitleLabel.Layout(GetBounds(IconLeftMargin + iconAllocation, titleY, titleMeasure.Width, titleMeasure.Height));
                SubtitleLabel.Layout(GetBounds(IconLeftMargin + iconAllocation, realHeight - AppConstants.StandardSpace * 2 - subtitleSize.Height, subtitleSize.Width, subtitleSize.Height));
            }

            // Tags start two spaces to the right of the subtitle's measured width, so they follow
            // it on the same line.
            var startStatusLabel = IconLeftMargin + iconAllocation + subtitleSize.Width + AppConstants.StandardSpace * 2;

            // Tags are placed only when a subtitle exists, because their vertical position is
            // taken from the subtitle's Y.
            if (subtitleSize != Size.Zero && !HideDocumentStatusTags)
            {
                foreach (var statusRoundFramedLabel in StatusRoundFramedLabels)
                {
                    var defaultLabelWidth = statusRoundFramedLabel.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);

                    // A tag that measures zero width, such as one with empty text, is skipped and
                    // keeps its previous visibility.
                    if (defaultLabelWidth.Width > 0)
                    {
                        statusRoundFramedLabel.IsVisible = true;
                        
                        statusRoundFramedLabel.Layout(
                            GetBounds(
                                startStatusLabel,

                                // we need to compensate position if subtitle is EntryLabel because it has different height than Label
                                SubtitleLabel.Y + (Device.RuntimePlatform == Device.Android
                                    ? Math.Abs(SubtitleLabel.Height - defaultLabelWidth.Height) / 2
                                    : 0),

                                defaultLabelWidth.Width,
                                defaultLabelWidth.Height));

                        // Each placed tag moves the next start position on by its width plus one
                        // space.
                        startStatusLabel += defaultLabelWidth.Width + AppConstants.StandardSpace;
                    }
                }
            }
            else
            {
                foreach (var statusRoundFramedLabel in StatusRoundFramedLabels)
                {
                    statusRoundFramedLabel.IsVisible = false;
                    // Hidden tags are also laid out as a 1x1 rectangle just outside the top-left
                    // corner, so they occupy no visible area.
                    statusRoundFramedLabel.Layout(GetBounds(-1, -1, 1, 1));
                }
            }
            // The reported width is the full offered width, not the icon allocation that was used
            // for the icon's bounds.
            return new Size(width, realHeight);
        }

        #region FieldSet------------------------------------------------

        private readonly RoundFramedLabel _isAvailableOfflineLabel;
        private readonly RoundFramedLabel _accessibilityLabel;
        private readonly RoundFramedLabel _updatesAvailabilityLabel;
        /// <summary>
        /// Protected, so derived buttons can read and extend the tags that OnGoodLayout places.
        /// </summary>
        protected readonly List<RoundFramedLabel> StatusRoundFramedLabels;

        #endregion
    }
}
