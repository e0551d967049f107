/*
 * Builds the filter header shown above the documents list. It is a row-wrapping strip with a
 * select-all button, filter shortcut buttons and a reset button. Filter buttons send a
 * SearchFilterType through a shared command to OpenFiltersCommand. The flag, favorites and sort
 * buttons flip private toggles and forward to their own commands. Reset clears those toggles and
 * runs ResetFiltersCommand. Buttons read their highlight state through IsSelected lambdas over
 * public flags set by the owner, so the owner must call Invalidate after changing them.
 * OnGoodLayout both measures and places the buttons.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using System.Collections.Generic;
using Xamarin.Forms;
using Autofac;

namespace VelbeVik.SubViews.DocumentsBrowser
{
    public class DocumentsBrowserHeader : EmptyTileButton
    {
        private readonly GoToButton _resetFiltersButton;
        private readonly NewButton _selectAllButton;
        /// <summary>
        /// Holds the shortcut buttons in layout order. The language and availability buttons can be
        /// inserted later at indexes 3 and 4, which shifts every button after them.
        /// </summary>
        private readonly List<NewButton> _shortcuts;

        /// <summary>
        /// Set by the owning view from the view model. They are read lazily by the IsSelected
        /// lambdas and by CanExecute, so a change shows only after Invalidate.
        /// </summary>
        public bool IsAnyCategorySelected { get; set; }
        public bool IsAnyKindSelected { get; set; }
        public bool IsAnyFormatSelected { get; set; }
        public bool IsAnyLanguageSelected { get; set; }
        public bool IsDocumentAvailabilitySelected { get; set; }
        public bool IsDocumentStatusSelected { get; set; }

        /// <summary>
        /// Index in _shortcuts of the button that always starts a new row, with select-all placed
        /// first on that row. With no optional buttons this is the download-status button. After
        /// ShowAvailabilityFilter and then ShowLanguageFilter, the order is categories, kinds,
        /// format, language, sort, availability, …, so index 4 is sort.
        /// </summary>
        private const int SecondRowIndex = 4;
        /// <summary>
        /// Header-local toggles. They flip on each tap and are cleared only by the reset button,
        /// never copied from the owner.
        /// </summary>
        private bool _flaggedFilterSelected;
        private bool _favoritesFilterSelected;
        private bool _sortByNameSelected;

        /// <summary>
        /// Assigned by the owner after construction. Every call except the one in SelectAll goes
        /// through a null-conditional, so an unset command makes its button do nothing.
        /// </summary>
        public DelegateCommand<SearchFilterType> OpenFiltersCommand;
        public DelegateCommand ResetFiltersCommand;
        public DelegateCommand SelectFlaggedDocumentsCommand;
        public DelegateCommand SelectFavoritesDocumentsCommand;
        public DelegateCommand SortByNameCommand;
        public DelegateCommand SelectUnselectAllCommand;
        public bool SelectAllButtonEnabled { set => _selectAllButton.IsEnabled = value; }

        public DocumentsBrowserHeader() : base()
        {
            _shortcuts = new List<NewButton>();
            // One command instance is shared by the category, kind, format and status buttons, and
            // CommandParameter tells them apart.
            var shortcutsCommand = CreateShortcutsCommand();

            // Select-all starts disabled and is kept out of _shortcuts. The owner enables it
            // through SelectAllButtonEnabled once items exist, and OnGoodLayout places it
            // separately.
            _selectAllButton = new NewButton
            {
                FontStyle = FontStyleProvider.FSIconBold,
                TranslationKey = "DocumentsBrowser_SelectAll_Title".Localize(),
                BackgroundFillColor = Colors.MarkerColor(),
                TextColor = Colors.WhiteTextColor(),
                Command = new DelegateCommand(SelectAll),
                IsEnabled = false
            };
            Children.Add(_selectAllButton);

            var categoriesButton = new NewButton
            {
                FontStyle = FontStyleProvider.FSIconBold,
                TranslationKey = "DocumentsBrowser_CategoriesButton_Title".Localize(),
                IsSelected = () => IsAnyCategorySelected,
                Command = shortcutsCommand,
                CommandParameter = SearchFilterType.Category
            };
            _shortcuts.Add(categoriesButton);

            var kindsButton = new NewButton
            {
                FontStyle = FontStyleProvider.FSIconBold,
                TranslationKey = "DocumentsBrowser_KindButton_Title".Localize(),
                IsSelected = () => IsAnyKindSelected,
                Command = shortcutsCommand,
                CommandParameter = SearchFilterType.Kind
            };
            _shortcuts.Add(kindsButton);

            var formatButton = new NewButton
            {
                FontStyle = FontStyleProvider.FSIconBold,
                TranslationKey = "DocumentsBrowser_FormatButton_Title".Localize(),
                IsSelected = () => IsAnyFormatSelected,
                Command = shortcutsCommand,
                CommandParameter = SearchFilterType.Format
            };
            _shortcuts.Add(formatButton);

            var sortByNameButton = new NewButton
            {
                FontStyle = FontStyleProvider.FSIconBold,
                TranslationKey = "DocumentsBrowser_SortByName_Title",
                IsSelected = () => _sortByNameSelected,
                Command = new DelegateCommand(SortByNameAction)
            };
            _shortcuts.Add(sortByNameButton);

            var stateButton = new NewButton
            {
                FontStyle = FontStyleProvider.FSIconBold,
                TranslationKey = "DocumentsBrowser_DownloadedButton_Title".Localize(),
                IsSelected = () => IsDocumentStatusSelected,
                Command = shortcutsCommand,
                CommandParameter = SearchFilterType.DownloadStatus
            };
            _shortcuts.Add(stateButton);

            DelegateCommand flagSelectionCommand = new DelegateCommand(FlagAction);

            var flaggedDocumentsButton = new NewButton
            {
                FontStyle = FontStyleProvider.FSIconBold,
                TranslationKey = "DocumentsBrowser_FlaggedButton_Title".Localize(),
                IsSelected = () => _flaggedFilterSelected,
                Command = flagSelectionCommand
            };
            _shortcuts.Add(flaggedDocumentsButton);

            DelegateCommand favoritesCommand = new DelegateCommand(FavAction);
            var favoritesButton = new NewButton
            {
                FontStyle = FontStyleProvider.FSIconBold,
                TranslationKey = "DocumentsBrowser_FavoritesButton_Title".Localize(),
                IsSelected = () => _favoritesFilterSelected,
                Command = favoritesCommand
            };
            _shortcuts.Add(favoritesButton);

            // Adds the shortcuts to Children after the list is complete. Buttons inserted later by
            // ShowLanguageFilter or ShowAvailabilityFilter add themselves.
            foreach (var shortcut in _shortcuts)
                Children.Add(shortcut);

            _resetFiltersButton = new GoToButton
            {
                Icon = SvgImageProvider.DocumentationSectionReset,
                BackgroundColor = Color.Transparent,
                TranslationKey = "DocumentsBrowser_ResetFiltersButton_Title".Localize(),
                TextColor = Colors.GrayTextColor(),
                FontStyle = FontStyleProvider.FSDocumentsStatus,
                Command = new DelegateCommand(() =>
                {
                    _favoritesFilterSelected = false;
                    _flaggedFilterSelected = false;
                    _sortByNameSelected = false;
                    ResetFiltersCommand?.Execute(null);
                }, CanExecute)
            };
            Children.Add(_resetFiltersButton);
        }

        /// <summary>
        /// Replaces the lambda with one returning the captured value, then redraws the button at
        /// once.
        /// </summary>
        public void SetSelectedAll(bool val)
        {
            _selectAllButton.IsSelected = () => val;
            _selectAllButton.Invalidate();
        }

        /// <summary>
        /// Passes the new state as the parameter. The first tap sends true and the second sends
        /// false.
        /// </summary>
        private void SortByNameAction()
        {
            _sortByNameSelected = !_sortByNameSelected;
            SortByNameCommand?.Execute(_sortByNameSelected);
        }

        private void SelectAll()
        {
            if (SelectUnselectAllCommand.CanExecute(null))
            {
                SelectUnselectAllCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Enabling rule for the reset button: true when any of the nine filter or sort flags is
        /// set. It is re-evaluated only through ChangeCanExecute in Invalidate.
        /// </summary>
        private bool CanExecute() => IsAnyCategorySelected || IsAnyKindSelected || IsAnyFormatSelected || IsAnyLanguageSelected ||
            IsDocumentAvailabilitySelected || _favoritesFilterSelected || _flaggedFilterSelected || IsDocumentStatusSelected || _sortByNameSelected;

        /// <summary>
        /// Unlike SortByNameAction, this sends null rather than the new toggle state.
        /// </summary>
        private void FlagAction(object obj)
        {
            _flaggedFilterSelected = !_flaggedFilterSelected;
            SelectFlaggedDocumentsCommand?.Execute(null);
        }

        private void FavAction(object obj)
        {
            _favoritesFilterSelected = !_favoritesFilterSelected;
            SelectFavoritesDocumentsCommand?.Execute(null);
        }

        /// <summary>
        /// Wraps buttons left to right into rows. The margin is StandardSpace, doubled on compact
        /// layouts, and verticalSpacing sums the row heights. The first row stops short of the
        /// reset button: maximumWidth = width − 2·margin − reset width. The result height adds one
        /// more PushButtonHeight plus margin.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var horizontalMargin = AppConstants.IsCompact ? AppConstants.StandardSpace * 2 : AppConstants.StandardSpace;
            var maximumWidth = width - horizontalMargin;

            var verticalSpacing = horizontalMargin;

            var resetButtonSize = _resetFiltersButton.GoodMeasure(width, height, MeasureConstraint.Width);
            maximumWidth -= horizontalMargin + resetButtonSize.Width;

            // Stays true until the first wrap, so only the first row is checked against
            // maximumWidth.
            bool indexZero = true;

            var currentOffset = horizontalMargin;
            for (int i = 0; i < _shortcuts.Count; i++)
            {
                var button = _shortcuts[i];
                Size buttonSize = button.GoodMeasure(width - 2 * horizontalMargin, height, MeasureConstraint.Width);
                // Wraps when the button would reach the first-row limit, or the full-row limit
                // (width − 2·margin), or sits at SecondRowIndex. Example: width 400, margin 10,
                // reset width 80 gives a first-row limit of 300 and later rows 380. The row height
                // taken is the wrapping button's height.
                if (((currentOffset + buttonSize.Width) >= maximumWidth && indexZero) || ((currentOffset + buttonSize.Width) >= (width - 2 * horizontalMargin)) || i == SecondRowIndex)
                {
                    verticalSpacing += (float)buttonSize.Height;
                    currentOffset = horizontalMargin;
                    indexZero = false;
                }

                // Select-all goes at the start of the forced row. If the shortcut would then pass
                // the full-row limit, it wraps once more below select-all.
                if (i == SecondRowIndex)
                {
                    var selectAllButtonSize = _selectAllButton.GoodMeasure(width - (2 * horizontalMargin), height, MeasureConstraint.Width);
                    if (shouldLayout)
                    {
                        _selectAllButton.Layout(GetBounds(currentOffset, verticalSpacing, selectAllButtonSize.Width, selectAllButtonSize.Height));
                    }

                    currentOffset += (float)selectAllButtonSize.Width;
                    if (((currentOffset + buttonSize.Width) >= (width - 2 * horizontalMargin)))
                    {
                        verticalSpacing += (float)selectAllButtonSize.Height;
                        currentOffset = horizontalMargin;
                        indexZero = false;
                    }
                }

                // When shouldLayout is false this is a measure pass: offsets and heights are
                // computed the same way and nothing is placed.
                if (shouldLayout)
                {
                    button.Layout(GetBounds(currentOffset, verticalSpacing, buttonSize.Width, buttonSize.Height));
                }

                currentOffset += (float)buttonSize.Width;
            }
            //Always make sure it has at least 2 rows height
            verticalSpacing += (AppConstants.PushButtonHeight + horizontalMargin);

            if (shouldLayout)
            {
                // Places reset at x = maximumWidth and centres it vertically in a band 2·margin +
                // 0.75·PushButtonHeight tall. For margin 10, PushButtonHeight 40 and reset height
                // 20, y = (20 + 30 − 20) / 2 = 15.
                _resetFiltersButton.Layout(GetBounds(maximumWidth, (2 * horizontalMargin + (0.75 * AppConstants.PushButtonHeight) - resetButtonSize.Height) / 2, resetButtonSize.Width, resetButtonSize.Height));
            }

            return new Size(width, verticalSpacing);
        }

        /// <summary>
        /// Runs on the main thread. It redraws the shortcuts, but not select-all, and re-queries
        /// the reset button's CanExecute.
        /// </summary>
        public void Invalidate()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var button in _shortcuts)
                {
                    button.Invalidate();
                }

                _resetFiltersButton.Command?.ChangeCanExecute();
            });
        }

        /// <summary>
        /// Each call adds another button at index 3. It must run before OnGoodLayout for the button
        /// to appear, and it changes which button lands on SecondRowIndex.
        /// </summary>
        public void ShowLanguageFilter()
        {
            var languageFilterButton = new NewButton
            {
                FontStyle = FontStyleProvider.FSIconBold,
                TranslationKey = "DocumentsBrowser_LanguageButton_Title".Localize(),
                IsSelected = () => IsAnyLanguageSelected,
                Command = CreateShortcutsCommand(),
                CommandParameter = SearchFilterType.Language
            };

            _shortcuts.Insert(3, languageFilterButton);
            Children.Add(languageFilterButton);
        }

        /// <summary>
        /// Inserted at index 4, which makes it the button forced onto the second row until
        /// something is inserted before it.
        /// </summary>
        public void ShowAvailabilityFilter()
        {
            var availabilityFilterButton = new NewButton
            {
                FontStyle = FontStyleProvider.FSIconBold,
                TranslationKey = "DocumentsBrowser_AvailableButton_Title".Localize(),
                IsSelected = () => IsDocumentAvailabilitySelected,
                Command = CreateShortcutsCommand(),
                CommandParameter = SearchFilterType.DocumentAvailability
            };

            _shortcuts.Insert(4, availabilityFilterButton);
            Children.Add(availabilityFilterButton);
        }

        /// <summary>
        /// The lambda reads OpenFiltersCommand when it executes, so the owner may assign that field
        /// after the buttons are built.
        /// </summary>
        private DelegateCommand CreateShortcutsCommand()
        {
            return new DelegateCommand<SearchFilterType>(index =>
            {
                OpenFiltersCommand?.Execute(index);
            });
        }
    }
}
