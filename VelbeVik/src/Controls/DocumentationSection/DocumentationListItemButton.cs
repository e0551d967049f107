/*
 * Renders one documentation entry as a list row and can expand it into a details panel. The
 * collapsed row shows the title, a language and size line, the category and change date, status
 * pills, and favourite, flag and expand buttons. OnBindingContextChanged copies data from a
 * DocumentationListItem. SetExpand fills the detail texts and moves the views held in _hiddenViews
 * into or out of Children. OnGoodLayout measures and places every child, and returns the row
 * height, using a narrow layout when IsCompact is true and a wide one otherwise. Layout records
 * the image rectangle in _imageBounds, which Draw later reads to outline the preview, and
 * ContextOnImageLoaded ends the image-loading state started by the expand command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.DocumentStatusContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Network;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using static SkiaSharp.Views.Forms.Extensions;

namespace VelbeVik.Controls.DocumentationSection
{
    /// <summary>
    /// Documentation list item
    /// </summary>
    public class DocumentationListItemButton : DocumentStatusContextMenuCellButton
    {
        /// <summary>
        /// Paired icons shared by all instances: the expand button shows HideIcon while expanded
        /// and ExpandIcon while collapsed, and the favourite and flag buttons switch between a
        /// black icon when set and a light gray one when not.
        /// </summary>
        private static readonly ImageProxy HideIcon = SvgImageProvider.ExpandUpIcon;
        private static readonly ImageProxy ExpandIcon = SvgImageProvider.ExpandDownIcon;
        private static readonly ImageProxy FavoriteSelectedIcon = SvgImageProvider.DocumentationSectionFavoriteIconBlack;
        private static readonly ImageProxy FavoriteNotSelectedIcon = SvgImageProvider.DocumentationSectionFavoriteIconLightGray;
        private static readonly ImageProxy FlagSelectedIcon = SvgImageProvider.DocumentationSectionFlagIconBlack;
        private static readonly ImageProxy FlagNotSelectedIcon = SvgImageProvider.DocumentationSectionFlagIconLightGray;

        /// <summary>
        /// Header children, added to Children in the constructor and never removed; CompactChanged
        /// hides the category and change date labels and, while collapsed, the favourite and flag
        /// buttons in compact mode.
        /// </summary>
        private readonly ExtendedLabel _categoryLabel;
        private readonly ExtendedLabel _languageAndFileSizeLabel;
        private readonly ExtendedLabel _changeDateLabel;
        private readonly IconButton _expandIcon;
        private readonly IconButton _favoriteIcon;
        private readonly IconButton _flagIcon;

        /// <summary>
        /// Preview image and its loading spinner for the details panel; UpdateActivityIndicator
        /// also adds and removes the spinner directly.
        /// </summary>
        private readonly Image _image;
        private readonly ActivityIndicator _imageIndicator;

        /// <summary>
        /// Each detail row pairs a localized caption (TitleText, set once in the constructor) with
        /// a value (DetailsText) that SetExpand writes through the matching *Text property.
        /// </summary>
        private readonly DoubleExtendedLabel _documentIdLabel;
        private readonly DoubleExtendedLabel _dravevioDocumentPartIdLabel;
        private readonly DoubleExtendedLabel _documentKindLabel;
        private readonly DoubleExtendedLabel _publishedLabel;
        private readonly DoubleExtendedLabel _revisionLabel;
        private readonly DoubleExtendedLabel _fileExtensionLabel;
        private readonly DoubleExtendedLabel _summaryLabel;

        /// <summary>
        /// The share-URL button is not readonly because SetExpand creates it only when the bound
        /// item IsExternal and sets it back to null otherwise, so every use of it below is
        /// null-conditional.
        /// </summary>
        private readonly DocumentationOptionsButton _shareButton;
        private readonly DocumentationOptionsButton _addToButton;
        private DocumentationOptionsButton _shareDocumentUrlButton;

        /// <summary>
        /// Views of the expanded details panel; they stay out of Children while collapsed, and
        /// SetExpand appends all of them on expand and removes all of them on collapse.
        /// </summary>
        private readonly List<View> _hiddenViews;

        /// <summary>
        /// _isExpanded is written back to listItem.IsExpanded so a reused row restores its state,
        /// and _isLoadingImage stays true from an online expand without an image until
        /// ContextOnImageLoaded runs, keeping the image slot reserved.
        /// </summary>
        private bool _isExpanded;
        private bool _isLoadingImage;
        /// <summary>
        /// Written by OnGoodLayout in layout units and read by Draw to outline the preview image.
        /// </summary>
        private Rectangle _imageBounds;
        private bool _isFavorite;
        private bool _isFlagged;
        /// <summary>
        /// Last compact state seen by OnGoodLayout, so that CompactChanged runs only when the state
        /// flips; it starts out false.
        /// </summary>
        private bool _previousCompactState;

        /// <summary>
        /// Constructor
        /// </summary>
        public DocumentationListItemButton()
        {
            // Created before the block below because the block adds every detail view to this
            // list.
            _hiddenViews = new List<View>();
            {
                // Resolved once here and captured by the expand command, so connectivity is
                // checked when the button is tapped.
                var networkManager = Resolver.Resolve<INetworkManager>();
                BackgroundColor = Color.Transparent;

                TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
                TitleLabel.FontStyle = FontStyleProvider.FSListViewItemTitle;
                // The title's clipping mode is chosen once here from the compact state at
                // construction time; CompactChanged does not revisit it.
                TitleLabel.Ellipsis = IsCompact ? EllipsisMode.SingleLineClip : EllipsisMode.SingleLineEllipsis;
                TitleLabel.IsSelectable = true;

                // The base subtitle is replaced by _languageAndFileSizeLabel, which
                // OnBindingContextChanged fills with "LANGUAGE  |  size".
                Children.Remove(SubtitleLabel);

                _languageAndFileSizeLabel = new ExtendedLabel { FontStyle = FontStyleProvider.FSListViewItemSubtitle };
                _languageAndFileSizeLabel.TextColor = Colors.BaseTextColor();
                _languageAndFileSizeLabel.Ellipsis = EllipsisMode.SingleLineClip;
                Children.Add(_languageAndFileSizeLabel);

                // FontStyle is a delegate, so the font is computed each time it is used; the
                // change date and category labels use the same expression.
                _changeDateLabel = new ExtendedLabel
                {
                    FontStyle = () => FontStyleProvider.ScaleFont(12, 14, 14, 16, Utilities.FontStyle.FontWeight.Bold, 0.71)
                };
                _changeDateLabel.TextColor = Colors.LightGrayTextColor();
                _changeDateLabel.Ellipsis = EllipsisMode.SingleLineClip;
                Children.Add(_changeDateLabel);

                _categoryLabel = new ExtendedLabel
                {
                    FontStyle = () => FontStyleProvider.ScaleFont(12, 14, 14, 16, Utilities.FontStyle.FontWeight.Bold, 0.71)
                };
                _categoryLabel.TextColor = Colors.LightGrayTextColor();
                _categoryLabel.Ellipsis = EllipsisMode.SingleLineEllipsis;
                Children.Add(_categoryLabel);

                _expandIcon = new IconButton
                {
                    Icon = ExpandIcon,
                    Margin = new Thickness(-AppConstants.StandardSpace, 0, 0, 0)
                };
                Children.Add(_expandIcon);

                // Default leading icon; binding replaces it with listItem.DocumentIcon, and
                // OnGoodLayout puts this one back if Icon is null because layout reads
                // Icon.ImageSize.
                Icon = SvgImageProvider.DocumentationItemListIcon24;

                // The favourite and flag buttons call FavoriteButtonAction and FlagButtonAction,
                // which run the item's command and also flip the local icon state.
                _favoriteIcon = new IconButton
                {
                    Icon = FavoriteNotSelectedIcon,
                    Command = new DelegateCommand(FavoriteButtonAction)
                };
                Children.Add(_favoriteIcon);
                _flagIcon = new IconButton
                {
                    Icon = FlagNotSelectedIcon,
                    Command = new DelegateCommand(FlagButtonAction)
                };
                Children.Add(_flagIcon);

                // The spinner and image are only queued in _hiddenViews here; they join Children
                // when the row is first expanded.
                _imageIndicator = new ActivityIndicator();
                _hiddenViews.Add(_imageIndicator);
                _image = new Image
                {
                    Aspect = Aspect.AspectFit,
                    BackgroundColor = Color.Transparent
                };
                _hiddenViews.Add(_image);

                // Captions are localized once at construction, and their values remain empty until
                // SetExpand runs.
                _documentIdLabel = new DoubleExtendedLabel
                {
                    TitleText = "DocumentationSection_Document_Number".Localize()
                };
                _hiddenViews.Add(_documentIdLabel);

                _dravevioDocumentPartIdLabel = new DoubleExtendedLabel
                {
                    TitleText = "DocumentationSection_Document_DravevioDocumentPartId".Localize()
                };
                _hiddenViews.Add(_dravevioDocumentPartIdLabel);

                _documentKindLabel = new DoubleExtendedLabel
                {
                    TitleText = "DocumentationSection_Document_Kind".Localize()
                };
                _hiddenViews.Add(_documentKindLabel);

                _publishedLabel = new DoubleExtendedLabel
                {
                    TitleText = "DocumentationSection_Document_Published".Localize()
                };
                _hiddenViews.Add(_publishedLabel);

                _revisionLabel = new DoubleExtendedLabel
                {
                    TitleText = "DocumentationSection_Document_Revision".Localize()
                };
                _hiddenViews.Add(_revisionLabel);

                _fileExtensionLabel = new DoubleExtendedLabel
                {
                    TitleText = "DocumentationSection_Document_File_Type".Localize()
                };
                _hiddenViews.Add(_fileExtensionLabel);

                _summaryLabel = new DoubleExtendedLabel
                {
                    TitleText = "DocumentationSection_Document_Summary".Localize()
                };
                _hiddenViews.Add(_summaryLabel);

                // The share and add-to-portfolio buttons get their Command from the bound item
                // each time SetExpand shows the panel.
                _shareButton = new DocumentationOptionsButton
                {
                    TranslationKey = "ActionArea_Share",
                    IconSource = SvgImageProvider.SendMailIconSource,
                    BackgroundColor = Color.Transparent
                };
                _hiddenViews.Add(_shareButton);

                _addToButton = new DocumentationOptionsButton
                {
                    TranslationKey = "ActionArea_AddToPortfolio",
                    IconSource = SvgImageProvider.AddToPortfolioButtonIconSourceDrawer,
                    BackgroundColor = Color.Transparent
                };
                _hiddenViews.Add(_addToButton);

                // The spinner decision is made before _isExpanded flips, so !_isExpanded means the
                // row is about to open: online, with no image source, while collapsed, the spinner
                // starts and _isLoadingImage is set; any other case, including every collapse,
                // stops it.
                _expandIcon.Command = new DelegateCommand(() =>
                {
                    // Necessary to update image download indicator
                    if (networkManager.IsConnected && _image.Source == null && !_isExpanded)
                    {
                        UpdateActivityIndicator(true);
                        _isLoadingImage = true;
                    }
                    else
                    {
                        UpdateActivityIndicator(false);
                        _isLoadingImage = false;
                    }

                    // Toggles the state, shows or hides the details panel, and stores the state on
                    // the item so a reused row that binds the same item opens the same way.
                    _isExpanded = !_isExpanded;
                    SetExpand(_isExpanded);

                    if (BindingContext is DocumentationListItem listItem)
                    {
                        listItem.IsExpanded = _isExpanded;
                    }

                    // In compact mode the favourite and flag buttons appear only while the row is
                    // expanded.
                    if (IsCompact)
                    {
                        _favoriteIcon.IsVisible = _isExpanded;
                        _flagIcon.IsVisible = _isExpanded;
                    }

                    // Expanding changes the row height, so the row is marked dirty and laid out
                    // again to remeasure.
                    MakeDirty();
                    ForceLayout();

                    // Fixes the problem of list not refreshing in iOS
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        (Parent?.Parent as PositionListView)?.InvokeSizeChanged();
                    }
                });

                // Tapping the row opens the document; CanExecute compares with != true, so a
                // missing parent or a parent of another type still allows the tap, and only a
                // DocumentationListCell in selection mode blocks it.
                Command = new DelegateCommand(ClickAction, () => (Parent as DocumentationListCell)?.IsSelectionModeEnabled != true);
            }
            // Applies the initial compact visibility once; later changes are detected in
            // OnGoodLayout through _previousCompactState.
            IconEnabled = true;
            CompactChanged(IsCompact);
        }

        /// <summary>
        /// Runs the item's favourite command, then flips IsFavorite so the icon changes at once;
        /// the local flip also happens when no DocumentationListItem is bound.
        /// </summary>
        private void FavoriteButtonAction()
        {
            if (BindingContext is DocumentationListItem item)
            {
                item.ChangeFavoriteStatusCommand.Execute(null);
            }

            IsFavorite = !IsFavorite;
        }

        /// <summary>
        /// Same pattern as FavoriteButtonAction, for the flag status.
        /// </summary>
        private void FlagButtonAction()
        {
            if (BindingContext is DocumentationListItem item)
            {
                item.ChangeFlagStatusCommand.Execute(null);
            }

            IsFlagged = !IsFlagged;
        }

        /// <summary>
        /// Delegates opening to the bound item; nothing happens if no DocumentationListItem is
        /// bound.
        /// </summary>
        private void ClickAction()
        {
            if (BindingContext is DocumentationListItem item)
            {
                item.OpenDocumentCommand.Execute(null);
            }
        }

        /// <summary>
        /// Read fresh from AppConstants each time, so a size change can switch layouts on the next
        /// layout pass.
        /// </summary>
        private static bool IsCompact =>
            AppConstants.IsCompact || AppConstants.IsSmallScreen;

        /// <summary>
        /// DocumentId text
        /// </summary>
        public string DocumentIdText
        {
            // These *Text properties forward to DetailsText of the detail labels; SetExpand sets
            // them from the bound item, and they are on screen only while the panel is in
            // Children.
            get => _documentIdLabel.DetailsText;
            set => _documentIdLabel.DetailsText = value;
        }

        /// <summary>
        /// DravevioDocumentPartId text
        /// </summary>
        public string DravevioDocumentPartIdText
        {
            get => _dravevioDocumentPartIdLabel.DetailsText;
            set => _dravevioDocumentPartIdLabel.DetailsText = value;
        }

        /// <summary>
        /// Document Kind text
        /// </summary>
        public string DocumentKindText
        {
            get => _documentKindLabel.DetailsText;
            set => _documentKindLabel.DetailsText = value;
        }

        /// <summary>
        /// Published date text
        /// </summary>
        public string PublishedDateText
        {
            get => _publishedLabel.DetailsText;
            set => _publishedLabel.DetailsText = value;
        }

        /// <summary>
        /// Revision text
        /// </summary>
        public string RevisionText
        {
            get => _revisionLabel.DetailsText;
            set => _revisionLabel.DetailsText = value;
        }

        /// <summary>
        /// File extension text
        /// </summary>
        public string FileExtensionText
        {
            get => _fileExtensionLabel.DetailsText;
            set => _fileExtensionLabel.DetailsText = value;
        }

        /// <summary>
        /// Summary text
        /// </summary>
        public string SummaryText
        {
            get => _summaryLabel.DetailsText;
            set => _summaryLabel.DetailsText = value;
        }

        #region VisualElement implementation

        /// <inheritdoc />
        public override void Draw(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);

            // Draws the bottom separator inset by StandardSpace on both sides and one unit above
            // the bottom edge; layout values are passed through EmptyTileButton.ScaleDimension to
            // map them into canvas coordinates.
            var canvas = e.Surface.Canvas;
            canvas.Clear();

            // Separator
            canvas.DrawLine(
                new SkiaSharp.SKPoint(e.Info.Rect.Left + EmptyTileButton.ScaleDimension(AppConstants.StandardSpace), e.Info.Rect.Bottom - EmptyTileButton.ScaleDimension(1.0)),
                new SkiaSharp.SKPoint(e.Info.Rect.Right - EmptyTileButton.ScaleDimension(AppConstants.StandardSpace), e.Info.Rect.Bottom - EmptyTileButton.ScaleDimension(1.0)),
                SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor(), SkiaSharp.SKPaintStyle.StrokeAndFill, 1f));
            
            // Border
            if (_image?.Source != null && _isExpanded)
            {
                // Outlines the preview only when it has a source and the row is expanded; each
                // corner is pushed half a scaled unit outward, and since the image itself is inset
                // by 0.5 in layout, the stroke sits just around it.
                var d = EmptyTileButton.ScaleDimension(1.0);
                var p1 = new SkiaSharp.SKPoint(EmptyTileButton.ScaleDimension(_imageBounds.X) - 0.5f * d, EmptyTileButton.ScaleDimension(_imageBounds.Y) - 0.5f * d);
                var path = new SkiaSharp.SKPath();
                path.MoveTo(p1);
                path.LineTo(EmptyTileButton.ScaleDimension(_imageBounds.Right) + 0.5f * d, EmptyTileButton.ScaleDimension(_imageBounds.Y) - 0.5f * d);
                path.LineTo(EmptyTileButton.ScaleDimension(_imageBounds.Right) + 0.5f * d, EmptyTileButton.ScaleDimension(_imageBounds.Bottom) + 0.5f * d);
                path.LineTo(EmptyTileButton.ScaleDimension(_imageBounds.X) - 0.5f * d, EmptyTileButton.ScaleDimension(_imageBounds.Bottom) + 0.5f * d);
                path.Close();
                canvas.DrawPath(path, SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor(), SkiaSharp.SKPaintStyle.Stroke));
            }
        }

        /// <inheritdoc />
        protected override void OnHoverChanged(bool isHover)
        {
            base.OnHoverChanged(isHover);
            // Hover adds a highlight, and leaving restores the transparent background set in the
            // constructor.
            BackgroundColor = isHover ?
                Colors.SimpleHoverColor() :
                Color.Transparent;
        }

        /// <inheritdoc />
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Compact mode is checked on every layout pass, and CompactChanged reapplies
            // visibility only when the mode differs from the previous pass.
            bool isCompact = IsCompact;

            if (isCompact != _previousCompactState)
            {
                CompactChanged(isCompact);
                _previousCompactState = isCompact;
            }

            // delta is half the content margin and serves as padding; d is the running y
            // coordinate, starts at a third of the margin, and becomes the returned height.
            double delta = AppConstants.ContentMargin / 2d;
            double d = AppConstants.ContentMargin / 3d;

            // Width left after two StandardSpace paddings and one ButtonSize column; for example,
            // width 400 with StandardSpace 8 and ButtonSize 40 gives 400 - 16 - 40 = 344.
            double contentWidth = width - 2f * AppConstants.StandardSpace - AppConstants.ButtonSize;

            // Icon must not be null here because its ImageSize feeds the title width and the
            // MultiSelectButton bounds below.
            if (Icon == null)
            {
                Icon = SvgImageProvider.DocumentationItemListIcon24;
            }

            // The wide title width also subtracts two ButtonSize slots and three delta for the
            // favourite and flag buttons placed after the title; the compact width subtracts only
            // delta, StandardSpace, the left safe area and the icon.
            var sizeMainLabel = isCompact ?
                TitleLabel.MeasureText(contentWidth - delta - AppConstants.StandardSpace - SafeArea.Left - Icon.ImageSize.Width, double.PositiveInfinity) :
                TitleLabel.MeasureText(contentWidth - Icon.ImageSize.Width - AppConstants.StandardSpace - 3 * delta - 2 * AppConstants.ButtonSize, double.PositiveInfinity);
            
            // The subtitle and category labels are measured against the whole content width, and
            // their sizes are reused for positions further down.
            var sizeSubLabel = _languageAndFileSizeLabel.MeasureText(contentWidth, double.PositiveInfinity);
            var sizeSideLabel = _categoryLabel.MeasureText(contentWidth, double.PositiveInfinity);

            // Right-hand column of fixed width 70 for the category and change date, as tall as the
            // category text.
            var sizeHelper = new Size(70, sizeSideLabel.Height);

            // Location and dimension of element 1 - check button or image
            if (shouldLayout)
            {
                // Vertically centred on the expand button's current bounds, which come from the
                // previous pass because the expand button is laid out further down.
                MultiSelectButton?.Layout(GetBounds(AppConstants.ContentMargin / 2d + (isCompact ? SafeArea.Left : 0), _expandIcon.Y + _expandIcon.Height / 2 - Icon.ImageSize.Height / 2f, Icon.ImageSize.Width, Icon.ImageSize.Height));

                // The wide layout puts the title on the left and the category in the right column;
                // the compact layout shows only the title, shifted by the left safe area.
                if (!isCompact)
                {
                    // Location and dimension of element 2 - main label
                    TitleLabel.Layout(GetBounds(
                        AppConstants.ButtonSize,
                        d,
                        contentWidth - sizeHelper.Width - 2 * delta - AppConstants.StandardSpace - AppConstants.ContentMargin - Icon.ImageSize.Width - 2 - SafeArea.Right - 2 * AppConstants.ButtonSize,
                        sizeMainLabel.Height));

                    // Location and dimension of element 6 - category label
                    double categoryX = contentWidth - sizeHelper.Width - AppConstants.ContentMargin;
                    _categoryLabel.Layout(GetBounds(categoryX, d, contentWidth - categoryX, sizeHelper.Height));
                }
                else
                {
                    TitleLabel.Layout(GetBounds(AppConstants.ButtonSize + SafeArea.Left, d, contentWidth - delta - AppConstants.StandardSpace - SafeArea.Left - Icon.ImageSize.Width, sizeMainLabel.Height));
                }
            }

            // Location and dimension of element 3 - sub label
            d += sizeMainLabel.Height + AppConstants.StandardSpace / 2f;

            // By now d has moved below the title by half a StandardSpace, so the language and size
            // line starts the second row.
            if (shouldLayout)
            {
                _languageAndFileSizeLabel.Layout(GetBounds(AppConstants.ButtonSize + (isCompact ? SafeArea.Left : 0), d, sizeSubLabel.Width, sizeSubLabel.Height));
            }

            // Dimension of element 4 - status area
            double statusX = AppConstants.ButtonSize + sizeSubLabel.Width + 2f * AppConstants.StandardSpace + (isCompact ? (IsRightToLeft ? SafeArea.Right : SafeArea.Left) : 0d);
            // Status pills are laid out on every pass, left to right after the subtitle with
            // StandardSpace gaps; on Android each is centred on the subtitle height, and on other
            // platforms it is raised by one unit.
            foreach (RoundFramedLabel statusLabel in StatusRoundFramedLabels)
            {
                Size statusLabelSize = statusLabel.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
                statusLabel.Layout(GetBounds(statusX, d + ((Device.RuntimePlatform == Device.Android) ? (sizeSubLabel.Height - statusLabelSize.Height) / 2.0 : -1.0), statusLabelSize.Width, statusLabelSize.Height));
                statusX = statusX + statusLabelSize.Width + AppConstants.StandardSpace;
            }

            // Location and dimension of element 5 - change date label
            if (shouldLayout && !isCompact)
            {
                // The change date sits under the category in the same column, widened by 10.
                _changeDateLabel.Layout(GetBounds(contentWidth - sizeHelper.Width - AppConstants.ContentMargin, d, sizeHelper.Width + 10, sizeHelper.Height));
            }

            // Closes the header after the subtitle row plus a quarter of the content margin.
            d += sizeSubLabel.Height + (delta / 2);
            // The collapsed row is never shorter than ButtonSize + 3, so the expand button fits;
            // for example, ButtonSize 40 with header rows summing to 30 gives 43, and the expand
            // button is then centred vertically in this header height.
            d = Math.Max(d, AppConstants.ButtonSize + 3);

            // Location and dimension of element 7 - expand icon
            _expandIcon.Layout(GetBounds(Width - (IsRightToLeft ? SafeArea.Left : AppConstants.StandardSpace + SafeArea.Right) - AppConstants.ButtonSize - SafeArea.Right, (d - AppConstants.ButtonSize) / 2 - 1, AppConstants.ButtonSize, AppConstants.ButtonSize));

            if (shouldLayout)
            {
                // In the wide layout the favourite and flag buttons sit side by side after the
                // title's right edge, or after the change date's right edge in right-to-left mode,
                // centred like the expand button.
                if (!isCompact)
                {
                    double iconsX = IsRightToLeft ? _changeDateLabel.Bounds.Right + delta / 2 : TitleLabel.Bounds.Right + delta / 2;

                    _favoriteIcon.Layout(new Rectangle(iconsX, (d - AppConstants.ButtonSize) / 2 - 1, AppConstants.ButtonSize, AppConstants.ButtonSize));
                    _flagIcon.Layout(new Rectangle(iconsX + AppConstants.ButtonSize, (d - AppConstants.ButtonSize) / 2 - 1, AppConstants.ButtonSize, AppConstants.ButtonSize));
                }
                else if (!_isExpanded)
                {
                    // While compact and collapsed, both buttons are also moved to x = width,
                    // outside the row, besides being hidden.
                    _favoriteIcon.Layout(new Rectangle(width, -1, AppConstants.ButtonSize, AppConstants.ButtonSize));
                    _flagIcon.Layout(new Rectangle(width, -1, AppConstants.ButtonSize, AppConstants.ButtonSize));
                }
            }

            // Everything from here on builds the details panel below the header and grows d by its
            // height.
            if (_isExpanded)
            {
                d += delta / 2;

                // A 70-wide image slot is reserved when there is an image or one is loading,
                // otherwise none; the height stays 0 until the panel height is known.
                int imageWidth = (_image.Source != null || _isLoadingImage) ?
                    70 :
                    0;
                _imageBounds = GetBounds(delta + (isCompact ? SafeArea.Left : 0), d, imageWidth, 0.0);

                // Wide panel: the image on the left, the detail rows in the middle, and the action
                // buttons in a column on the right.
                if (!isCompact)
                {
                    Size addToButtonSize = _addToButton.GoodMeasure(width, height, MeasureConstraint.Width);
                    Size shareButtonSize = _shareButton.GoodMeasure(width, height, MeasureConstraint.Width);
                    Size shareDocumentSize = _shareDocumentUrlButton?.GoodMeasure(width, height, MeasureConstraint.Width) ?? Size.Zero;

                    // The button column starts two content margins before the right-hand column,
                    // moves left by delta in right-to-left mode, and starts 2 StandardSpace below
                    // the panel top.
                    double buttonsX = contentWidth - sizeHelper.Width - 2 * AppConstants.ContentMargin;
                    double buttonsY = d + 2f * AppConstants.StandardSpace;

                    if (IsRightToLeft)
                    {
                        buttonsX -= delta;
                    }

                    if (shouldLayout)
                    {
                        // Each action button stretches to the row's right edge, minus
                        // ContentMargin in right-to-left mode.
                        _shareButton.Layout(GetBounds(buttonsX, buttonsY, width - buttonsX - (IsRightToLeft ? AppConstants.ContentMargin : 0.0), shareButtonSize.Height));
                    }

                    // Share, then add-to-portfolio, then the optional share-URL button are stacked
                    // with StandardSpace gaps; `buttonsY` ends below the last one.
                    buttonsY += shareButtonSize.Height + AppConstants.StandardSpace;

                    if (shouldLayout)
                    {
                        _addToButton.Layout(GetBounds(buttonsX, buttonsY, width - buttonsX - (IsRightToLeft ? AppConstants.ContentMargin : 0.0), addToButtonSize.Height));
                    }

                    buttonsY += addToButtonSize.Height + AppConstants.StandardSpace;

                    if (shouldLayout)
                    {
                        _shareDocumentUrlButton?.Layout(GetBounds(buttonsX, buttonsY, width - buttonsX - (IsRightToLeft ? AppConstants.ContentMargin : 0.0), shareDocumentSize.Height));
                    }

                    buttonsY += shareDocumentSize.Height + AppConstants.StandardSpace;
                    // Details start 2·delta after the image slot, or at delta when there is no
                    // image, and run up to the button column.
                    double detailsX = ((_image.Source != null || _isLoadingImage) ? (imageWidth + 2 * delta) : delta);
                    double detailsWidth = buttonsX - detailsX;

                    // Document
                    Size documentIdSize = _documentIdLabel.MeasureControl(detailsWidth, double.PositiveInfinity);
                    // Each detail row is measured even on measure-only passes, so d, and with it
                    // the returned height, stays correct when shouldLayout is false.
                    if (shouldLayout)
                    {
                        _documentIdLabel.Layout(GetBounds(detailsX, d, detailsWidth, documentIdSize.Height));
                    }

                    d += documentIdSize.Height + AppConstants.StandardSpace;

                    // DravevioDocumentPartId
                    Size dravevioDocumentPartIdSize = _dravevioDocumentPartIdLabel.MeasureControl(detailsWidth, double.PositiveInfinity);
                    if (shouldLayout)
                    {
                        _dravevioDocumentPartIdLabel.Layout(GetBounds(detailsX, d, detailsWidth, dravevioDocumentPartIdSize.Height));
                    }

                    d += dravevioDocumentPartIdSize.Height + AppConstants.StandardSpace;

                    // DocumentKind
                    Size documentKindSize = _documentKindLabel.MeasureControl(detailsWidth, double.PositiveInfinity);
                    if (shouldLayout)
                    {
                        _documentKindLabel.Layout(GetBounds(detailsX, d, detailsWidth, documentKindSize.Height));
                    }

                    d += documentKindSize.Height + AppConstants.StandardSpace;

                    // Published
                    Size publishedSize = _publishedLabel.MeasureControl(detailsWidth, double.PositiveInfinity);
                    if (shouldLayout)
                    {
                        _publishedLabel.Layout(GetBounds(detailsX, d, detailsWidth, publishedSize.Height));
                    }

                    d += publishedSize.Height + AppConstants.StandardSpace;

                    // Revision
                    Size revisionSize = _revisionLabel.MeasureControl(detailsWidth, double.PositiveInfinity);
                    if (shouldLayout)
                    {
                        _revisionLabel.Layout(GetBounds(detailsX, d, detailsWidth, revisionSize.Height));
                    }

                    d += revisionSize.Height + AppConstants.StandardSpace;

                    // FileExtension
                    Size aspectSize = _fileExtensionLabel.MeasureControl(detailsWidth, double.PositiveInfinity);
                    if (shouldLayout)
                    {
                        _fileExtensionLabel.Layout(GetBounds(detailsX, d, detailsWidth, aspectSize.Height));
                    }

                    d += aspectSize.Height + AppConstants.StandardSpace;

                    // Summary
                    Size summarySize = _summaryLabel.MeasureControl(detailsWidth, double.PositiveInfinity);
                    if (shouldLayout)
                    {
                        _summaryLabel.Layout(GetBounds(detailsX, d, detailsWidth, summarySize.Height));
                    }

                    // The image height is the details stack height, capped at 1.5 times its width;
                    // for example, width 70 allows at most 105, so a stack 80 tall gives 80.
                    _imageBounds.Height = Math.Min(d - _imageBounds.Y, 1.5 * _imageBounds.Width);

                    if (shouldLayout && _image.Source != null || _isLoadingImage)
                    {
                        // The image and spinner share one rectangle inset by 0.5 on each side of
                        // _imageBounds, which leaves room for the outline drawn in Draw.
                        _image.Layout(new Rectangle(_imageBounds.X + 0.5, _imageBounds.Y + 0.5, _imageBounds.Width - 1.0, _imageBounds.Height - 1.0));
                        _imageIndicator.Layout(new Rectangle(_imageBounds.X + 0.5, _imageBounds.Y + 0.5, _imageBounds.Width - 1.0, _imageBounds.Height - 1.0));
                    }

                    // d moves below the summary; the next step keeps the panel at least as tall as
                    // the button column.
                    d += summarySize.Height + delta;

                    // Ensure the menu item is at least as high as the menu above, if there is one
                    d = Math.Max(d, buttonsY);
                }
                else
                {
                    // The compact panel puts the buttons first and the detail rows below them, all
                    // in one column.
                    Size addToButtonSize = _addToButton.GoodMeasure(width, height, MeasureConstraint.Width);
                    Size shareButtonSize = _shareButton.GoodMeasure(width, height, MeasureConstraint.Width);
                    Size shareDocumentSize = _shareDocumentUrlButton?.GoodMeasure(width, height, MeasureConstraint.Width) ?? Size.Zero;

                    // With an image, the buttons stack to its right and the favourite and flag
                    // buttons sit at the right edge of the first button row, 2 units larger on
                    // iOS.
                    if (_image.Source != null || _isLoadingImage)
                    {
                        double buttonX = imageWidth + 3 * delta + SafeArea.Left;
                        _shareButton.Layout(GetBounds(buttonX, d, shareButtonSize.Width, shareButtonSize.Height));

                        int size = AppConstants.ButtonSize + (Device.RuntimePlatform == Device.iOS ? 2 : 0);

                        _favoriteIcon.Layout(GetBounds(width - size * 2, d, size, size));
                        _flagIcon.Layout(GetBounds(width - size, d, size, size));

                        d += shareButtonSize.Height + AppConstants.StandardSpace;

                        _addToButton.Layout(GetBounds(buttonX, d, addToButtonSize.Width, addToButtonSize.Height));
                        // Unlike the first button, no StandardSpace is added after the
                        // add-to-portfolio or share-URL buttons.
                        d += addToButtonSize.Height;

                        _shareDocumentUrlButton?.Layout(GetBounds(buttonX, d, shareDocumentSize.Width, shareDocumentSize.Height));
                        d += shareDocumentSize.Height;

                        // Here the image height is capped by the button stack, not by the detail
                        // rows.
                        _imageBounds.Height = Math.Min(d - _imageBounds.Y, 1.5 * _imageBounds.Width);

                        if (shouldLayout)
                        {
                            _image.Layout(new Rectangle(_imageBounds.X + 0.5, _imageBounds.Y + 0.5, _imageBounds.Width - 1.0, _imageBounds.Height - 1.0));
                            _imageIndicator.Layout(new Rectangle(_imageBounds.X + 0.5, _imageBounds.Y + 0.5, _imageBounds.Width - 1.0, _imageBounds.Height - 1.0));
                        }
                    }
                    else
                    {
                        // Without an image, the buttons share one row with the leftover width
                        // split into three gaps; for example, width 360, buttons 80 and 100 wide
                        // and no URL button give gap 60, so x = 60 and 200.
                        double gap = (width - (shareButtonSize.Width + addToButtonSize.Width + shareDocumentSize.Width)) / 3;
                        double buttonX = gap;

                        _shareButton.Layout(GetBounds(buttonX, d, shareButtonSize.Width, shareButtonSize.Height));

                        buttonX += shareButtonSize.Width + gap;
                        _addToButton.Layout(GetBounds(buttonX, d, addToButtonSize.Width, addToButtonSize.Height));

                        buttonX += addToButtonSize.Width + gap;
                        _shareDocumentUrlButton?.Layout(GetBounds(buttonX, d, shareDocumentSize.Width, shareDocumentSize.Height));

                        // The favourite and flag buttons go one icon height below the button row,
                        // then d is restored, so the icon row adds nothing to d and the detail
                        // rows start 2 StandardSpace below the buttons.
                        d += Math.Max(Math.Max(shareButtonSize.Height, addToButtonSize.Height), shareDocumentSize.Height) + AppConstants.StandardSpace;
                        int size = AppConstants.ButtonSize + (Device.RuntimePlatform == Device.iOS ? 2 : 0);
                        d += size;

                        _favoriteIcon.Layout(GetBounds(width - size * 2, d, size, size));
                        _flagIcon.Layout(GetBounds(width - size, d, size, size));
                        d -= size;
                    }

                    d += 2f * AppConstants.StandardSpace;

                    // In right-to-left mode the labels lose delta on both sides; otherwise they
                    // lose it on the left only.
                    double labelWidth = IsRightToLeft ? width - 2 * delta : width - delta;

                    if (shouldLayout)
                    {
                        // In compact mode every detail row except the summary uses the subtitle
                        // height and is not measured; only the summary is measured, so its height
                        // follows its text.
                        _documentIdLabel.Layout(GetBounds(delta + SafeArea.Left, d, labelWidth, sizeSubLabel.Height));
                    }

                    d += sizeSubLabel.Height + AppConstants.StandardSpace;

                    if (shouldLayout)
                    {
                        _dravevioDocumentPartIdLabel.Layout(GetBounds(delta + SafeArea.Left, d, labelWidth, sizeSubLabel.Height));
                    }

                    d += sizeSubLabel.Height + AppConstants.StandardSpace;

                    if (shouldLayout)
                    {
                        _documentKindLabel.Layout(GetBounds(delta + SafeArea.Left, d, labelWidth, sizeSubLabel.Height));
                    }

                    d += sizeSubLabel.Height + AppConstants.StandardSpace;

                    if (shouldLayout)
                    {
                        _publishedLabel.Layout(GetBounds(delta + SafeArea.Left, d, labelWidth, sizeSubLabel.Height));
                    }

                    d += sizeSubLabel.Height + AppConstants.StandardSpace;

                    if (shouldLayout)
                    {
                        _revisionLabel.Layout(GetBounds(delta + SafeArea.Left, d, labelWidth, sizeSubLabel.Height));
                    }

                    d += sizeSubLabel.Height + AppConstants.StandardSpace;

                    if (shouldLayout)
                    {
                        _fileExtensionLabel.Layout(GetBounds(delta + SafeArea.Left, d, labelWidth, sizeSubLabel.Height));
                    }

                    d += sizeSubLabel.Height + AppConstants.StandardSpace;
                    Size summarySize = _summaryLabel.MeasureControl(labelWidth, double.PositiveInfinity);

                    if (shouldLayout)
                    {
                        _summaryLabel.Layout(GetBounds(delta + SafeArea.Left, d, labelWidth, summarySize.Height));
                    }

                    d += summarySize.Height + delta;
                }
            }

            // The width is passed through unchanged, and the height is the accumulated y position.
            return new Size(width, d);
        }

        /// <summary>
        /// The category and date are hidden in compact mode; the favourite and flag buttons are
        /// hidden there only while collapsed.
        /// </summary>
        private void CompactChanged(bool isCompact)
        {
            _categoryLabel.IsVisible = !isCompact;
            _changeDateLabel.IsVisible = !isCompact;
            _favoriteIcon.IsVisible = !isCompact || _isExpanded;
            _flagIcon.IsVisible = !isCompact || _isExpanded;
        }

        /// <summary>
        /// This controls whether the additional info is displayed or not
        /// </summary>
        private void SetExpand(bool visible)
        {
            // The expand icon is switched first so the button reflects the new state even when no
            // item is bound.
            _expandIcon.Icon = visible ? HideIcon : ExpandIcon;
            _expandIcon.ForceLayout();

            // Show additional info
            if (visible)
            {
                // Texts are rebuilt from the bound item on every expand, substituting "n/a" for a
                // missing part id, "-" for a missing extension and a localized placeholder for an
                // empty summary.
                if (BindingContext is DocumentationListItem listItem)
                {
                    DocumentIdText = listItem.DocumentItem.DravevioDocumentId;
                    DravevioDocumentPartIdText = string.IsNullOrEmpty(listItem.DocumentItem.DravevioDocumentPartId) ? "n/a" : listItem.DocumentItem.DravevioDocumentPartId;
                    DocumentKindText = DocumentCategoryNameFixer.FixCategoryName(listItem.DocumentItem.DocumentKind).Localize();
                    PublishedDateText = listItem.DocumentItem.ChangedDate.SafeToString("u");
                    RevisionText = listItem.DocumentItem.DravevioRevisionId;
                    FileExtensionText = string.IsNullOrEmpty(listItem.DocumentItem.FileExtension) ? "-" : listItem.DocumentItem.FileExtension;
                    SummaryText = string.IsNullOrEmpty(listItem.DocumentItem.Summary) ? "DocumentationSection_Document_NoSummary".Localize() : listItem.DocumentItem.Summary;
                    _addToButton.Command = listItem.AddItemCommand;
                    _shareButton.Command = listItem.ShareDocumentCommand;

                    // For an external item, an existing share-URL button is rebound and reused;
                    // otherwise a new one is created and queued. For a non-external item, the
                    // button is taken out of both lists and dropped.
                    if (listItem.IsExternal)
                    {
                        if (_hiddenViews.Contains(_shareDocumentUrlButton))
                        {
                            _shareDocumentUrlButton.Command = listItem.ShareDocumentUrlCommand;
                        }
                        else
                        {
                            _shareDocumentUrlButton = new DocumentationOptionsButton
                            {
                                TranslationKey = "ActionArea_ShareDocumentUrl",
                                IconSource = SvgImageProvider.ShareUrlIconSource,
                                BackgroundColor = Color.Transparent,
                                Command = listItem.ShareDocumentUrlCommand
                            };
                            _hiddenViews.Add(_shareDocumentUrlButton);
                        }
                    }
                    else if (_shareDocumentUrlButton != null)
                    {
                        if (_hiddenViews.Contains(_shareDocumentUrlButton))
                        {
                            _hiddenViews.Remove(_shareDocumentUrlButton);
                        }

                        if (Children.Contains(_shareDocumentUrlButton))
                        {
                            Children.Remove(_shareDocumentUrlButton);
                        }
                        _shareDocumentUrlButton = null;
                    }
                }

                // Every panel view, including a share-URL button created above, is appended to
                // Children; collapsing removes the same list.
                foreach (var view in _hiddenViews)
                {
                    Children.Add(view);
                }
            }
            else
            {
                foreach (var view in _hiddenViews)
                {
                    Children.Remove(view);
                }
            }
        }

        private void UpdateActivityIndicator(bool isUpdating)
        {
            if (isUpdating)
            {
                // A running spinner gets ButtonSize height and is added to Children; a stopped one
                // gets height 0 and is removed.
                _imageIndicator.HeightRequest = AppConstants.ButtonSize;
                Children.Add(_imageIndicator);
                _imageIndicator.IsRunning = true;
            }
            else
            {
                _imageIndicator.IsRunning = false;
                _imageIndicator.HeightRequest = 0;
                Children.Remove(_imageIndicator);
            }
        }

        /// <inheritdoc />
        protected override void OnBindingContextChanged()
        {
            // The header texts are refreshed on every rebind, which matters when a row is reused
            // for another item.
            if (BindingContext is DocumentationListItem listItem)
            {
                // Properties
                Icon = listItem.DocumentIcon;
                TitleLabel.Text = listItem.DocumentItem.Title;
                _categoryLabel.Text = DocumentCategoryNameFixer.FixCategoryName(listItem.DocumentItem.Category.ToString()).Localize();
                _changeDateLabel.Text = listItem.DocumentItem.ChangedDate.SafeToString("yyyy-MM-dd");
                // Builds the key "Language_Name_" plus the lower-cased language, localizes it,
                // upper-cases the result and appends the converted size; for example, a language
                // of "EN" looks up "Language_Name_en".
                _languageAndFileSizeLabel.Text = $"{("Language_Name_" + listItem.DocumentItem.Language.ToLowerInvariant()).Localize().ToUpper()}  |  {listItem.DocumentItem.Size.ConvertSize()}";

                // SetExpand runs only when the item's stored state differs, which adds or removes
                // the panel; otherwise only the expand icon is refreshed.
                if (_isExpanded != listItem.IsExpanded)
                {
                    SetExpand(listItem.IsExpanded);
                    _isExpanded = listItem.IsExpanded;
                }
                else
                {
                    _expandIcon.Icon = _isExpanded ? HideIcon : ExpandIcon;
                    _expandIcon.Invalidate();
                    _expandIcon.ForceLayout();
                }

                if (IsCompact)
                {
                    _favoriteIcon.IsVisible = _isExpanded;
                    _flagIcon.IsVisible = _isExpanded;
                }

                // Goes through the property setters, so the icons change only when the value
                // differs.
                IsFavorite = listItem.DocumentItem.Favorite;
                IsFlagged = listItem.DocumentItem.IsFlagged;
                // A null or empty ImagePath yields a null source, which layout treats as no image
                // (zero-width slot) and Draw treats as no outline.
                _image.Source = listItem.ImagePath?.IsEmpty ?? true ? null : listItem.ImagePath;

                MakeDirty();
                ForceLayout();
            }
        }

        /// <summary>
        /// IsFavorite flag
        /// </summary>
        public bool IsFavorite
        {
            get => _isFavorite;
            set
            {
                // Only a real change swaps the icon and asks the button to redraw and relayout.
                if (value != _isFavorite)
                {
                    _isFavorite = value;
                    _favoriteIcon.Icon = _isFavorite ? FavoriteSelectedIcon : FavoriteNotSelectedIcon;
                    _favoriteIcon.Invalidate();
                    _favoriteIcon.ForceLayout();
                }
            }
        }

        /// <summary>
        /// IsFlagged flag
        /// </summary>
        public bool IsFlagged
        {
            get => _isFlagged;
            set
            {
                // Same change-only update as IsFavorite, for the flag icon.
                if (value != _isFlagged)
                {
                    _isFlagged = value;
                    _flagIcon.Icon = _isFlagged ? FlagSelectedIcon : FlagNotSelectedIcon;
                    _flagIcon.Invalidate();
                    _flagIcon.ForceLayout();
                }
            }
        }

        #endregion

        #region Binding

        /// <summary>
        /// BindingContext ImageLoaded method handler
        /// </summary>
        public void ContextOnImageLoaded(object sender, EventArgs eventArgs)
        {
            // Reads the binding context when the event arrives and does the UI work on the main
            // thread.
            var context = BindingContext;

            if (context is DocumentationListItem item)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The source is set only for a non-empty path, but the spinner and loading
                    // state are always cleared, and Invalidate redraws so the outline can appear.
                    if (item.ImagePath?.IsEmpty == false)
                    {
                        _image.Source = item.ImagePath;
                    }

                    UpdateActivityIndicator(false);
                    _isLoadingImage = false;
                    Invalidate();
                });
            }
        }

        #endregion
    }
}
