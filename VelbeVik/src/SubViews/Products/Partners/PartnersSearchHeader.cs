/*
 * Builds the search bar above a partner list, where a two-option selector switches between
 * searching by distance from the current location and searching by city name. Changing SearchMode
 * swaps which entry and button are visible, clears both entries, and raises SearchModeSelected
 * through a weak event manager so subscribers are not kept alive by the header. The distance entry
 * is validated to a number from 0 to 1000; each change in its error state refreshes the search
 * button's CanExecute, and the action checks the error again before running
 * SearchByPositionCommand. The unit only affects the button text and the validation message, and
 * layout measures and places only the controls of the current mode.
 */
using System;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Base.EntryValidation;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.Partners
{
    /// <summary>
    /// Search header whose visible controls and layout depend on SearchMode; commands are supplied
    /// by the owner.
    /// </summary>
    public class PartnersSearchHeader : TileButtonBase2
    {
        private readonly ExtendedEntryWithUnderline _distanceEntry;
        private readonly TileButton2 _searchLocationButton;
        private readonly ExtendedEntryWithUnderline _cityEntry;
        private readonly TileButton2 _searchCityButton;
        private readonly OptionsSelector<PartnerSearchMode> _searchModeSelector;
        private PartnerSearchMode _searchMode;
        /// <summary>
        /// Holds SearchModeSelected subscribers by weak reference, keyed by the event name string
        /// used in both subscribe and invoke.
        /// </summary>
        private readonly ConnectWeakEventManager _eventManager = new ConnectWeakEventManager();

        public PartnersSearchHeader()
        {
            _searchModeSelector = new OptionsSelector<PartnerSearchMode>
            {
                Mode = OptionsSelectorMode.Smart,
                MarkerColor = Colors.Red,
                ButtonColor = Color.Transparent,
                ButtonColor2 = Color.Transparent
            };

            _searchModeSelector.AddOptions(new System.Collections.Generic.Dictionary<string, PartnerSearchMode>
            {
                {
                    VelbeVik.Services.Language.LanguageExtensions.Localize("SearchByLocalization_Title"),
                    PartnerSearchMode.Location
                },
                {VelbeVik.Services.Language.LanguageExtensions.Localize("SearchByCity_Title"), PartnerSearchMode.City}
            });
            // The mode is set before the event is raised, so handlers already see the new
            // SearchMode with its controls swapped and its entries cleared.
            _searchModeSelector.SelectionCommand = new DelegateCommand(() =>
            {
                SearchMode = _searchModeSelector.SelectedOption;
                _eventManager.InvokeHandlers("SearchModeSelected", this, SearchMode);
            });
            Children.Add(_searchModeSelector);

            _distanceEntry = new ExtendedEntryWithUnderline
            {
                HasBorder = false,
                TextColor = Colors.BaseTextColor(),
                FontSize = FontStyleProvider.FSStandard().Size,
                Keyboard = Keyboard.Numeric,
                ValidationRules = new System.Collections.Generic.List<IValidationRule>
                {
                    new StringValidationRule(DistanceEntryErrorMessage, x =>
                    {
                        // Rejects text that does not parse and any value outside 0 to 1000; for
                        // example "25" passes, while "1200", "-1" and "" fail.
                        if (!double.TryParse(x, out var distance) || distance < 0 || distance > 1000)
                            return new ValidationResult {IsValid = false};

                        return new ValidationResult {IsValid = true};
                    })
                },
                Placeholder = "e.g. 20km",
                PlaceholderTextColor = Colors.GrayTextColor()
            };
            // Without this refresh the button's enabled state would not follow the validation
            // result as the user types.
            _distanceEntry.HasErrorChanged += DistanceEntryOnHasErrorChanged;
            Children.Add(_distanceEntry);

            _searchLocationButton = new TileButton2
            {
                Text = SearchLocationButtonText,
                Kind = TileButton2.TileButtonStyle.WireFrame,
                Command = new DelegateCommand(SearchLocationAction,
                    () => !_distanceEntry.HasError)
            };
            Children.Add(_searchLocationButton);

            // The entry starts with localized prompt text as its Text, so CityName returns that
            // text until it is cleared or edited.
            _cityEntry = new ExtendedEntryWithUnderline
            {
                Text = VelbeVik.Services.Language.LanguageExtensions.Localize("Partners_EnterCity"), HasBorder = false, TextColor = Colors.BaseTextColor(),
                FontSize = FontStyleProvider.FSStandard().Size,
                Keyboard = Keyboard.Text
            };
            Children.Add(_cityEntry);

            _searchCityButton = new TileButton2
            {
                Text = VelbeVik.Services.Language.LanguageExtensions.Localize("Partners_SearchCity"),
                WrapText = true,
                Kind = TileButton2.TileButtonStyle.WireFrame
            };
            Children.Add(_searchCityButton);
        }

        protected override bool IsDrawable => false;

        public string CityName => _cityEntry.Text;

        /// <summary>
        /// On an actual change, updates the button caption and the first validation rule's message
        /// so both show the unit suffix; setting the same unit does nothing.
        /// </summary>
        public PartnersViewModel.DistanceUnit DistanceUnit
        {
            get =>  _distanceUnit;
            set
            {
                var changed = _distanceUnit != value;
                _distanceUnit = value;

                if (changed)
                {
                    _searchLocationButton.Text = SearchLocationButtonText;
                    SetValidationRuleMessage(_distanceEntry, DistanceEntryErrorMessage);
                }
            }
        }

        /// <summary>
        /// The setter has no equality check, so assigning even the current mode re-marks the
        /// selector, re-toggles visibility and clears both entries.
        /// </summary>
        public PartnerSearchMode SearchMode
        {
            get => _searchMode;
            set
            {
                _searchMode = value;
                _searchModeSelector.UpdateSelectionMarker(_searchMode);
                ToggleSearchControls();
                ClearSearchEntries();
            }
        }

        /// <summary>
        /// Parses the entry and clamps to 0..1000, and falls back to 20 when the text does not
        /// parse; for example "1500" gives 1000, "-5" gives 0 and "" gives 20.
        /// </summary>
        public double Distance => double.TryParse(_distanceEntry.Text, out var distance) ? System.Math.Max(System.Math.Min(distance, 1000), 0) : 20;

        /// <summary>
        /// Forwards straight to the city button, which runs it on tap with no validation of the
        /// city text.
        /// </summary>
        public DelegateCommand SearchByCityCommand
        {
            get => _searchCityButton.Command;
            set => _searchCityButton.Command = value;
        }

        public DelegateCommand SearchByPositionCommand { get; set; }

        /// <summary>
        /// Removal passes only value.Target, so subscriptions are removed by target object and not
        /// by delegate.
        /// </summary>
        public event EventHandler<PartnerSearchMode> SearchModeSelected
        {
            add => _eventManager.WeakSubscribe(value, "SearchModeSelected");
            remove => _eventManager.Unsubscribe(value.Target, "SearchModeSelected");
        }

        /// <summary>
        /// Places the mode selector at the top and then one row of controls for the current mode.
        /// toolWidth removes the safe-area margins and two spaces from the width.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var heightItem = AppConstants.ButtonSize;
            var toolWidth = width - SafeArea.HorizontalMargins - AppConstants.StandardSpace * 2;
            double currentY = AppConstants.StandardSpace;

            var size = _searchModeSelector.GoodMeasure(toolWidth, double.PositiveInfinity);
            if (shouldLayout)
                _searchModeSelector.Layout(GetBounds(AppConstants.StandardSpace, currentY, size.Width, size.Height));

            currentY += size.Height + AppConstants.StandardSpace;

            if (SearchMode == PartnerSearchMode.Location)
            {
                // The distance entry has a fixed 100-unit width, and the button is measured in the
                // width left after it.
                var locationSize = _searchLocationButton.GoodMeasure(toolWidth - 100, double.PositiveInfinity);
                var distanceSize = _distanceEntry.GoodMeasure(100, heightItem);
                // The row is at least one button size tall even if the entry measures shorter.
                double maxHeight = System.Math.Max(distanceSize.Height, heightItem);
                if (shouldLayout)
                {
                    double currentX = AppConstants.StandardSpace;
                    _distanceEntry.Layout(GetBounds(currentX, currentY, 100, heightItem));
                    currentX += 100 + AppConstants.StandardSpace;

                    _searchLocationButton.Layout(GetBounds(currentX, currentY, locationSize.Width, locationSize.Height));
                }

                currentY += maxHeight + AppConstants.StandardSpace;
            }
            else
            {
                // The city button may take up to a third of the width and at most one button
                // height; the entry fills the rest minus one gap, so for a toolWidth of 300, a
                // 90-wide button and a space of 8 the entry is 202 wide.
                var buttonSize = _searchCityButton.GoodMeasure(toolWidth / 3,heightItem,MeasureConstraint.HeightUpTo);
                var cityEntryWidth = toolWidth - buttonSize.Width - AppConstants.StandardSpace;

                if (shouldLayout)
                {
                    _searchCityButton.Layout(
                        GetBounds(AppConstants.StandardSpace * 2 + cityEntryWidth, currentY, buttonSize.Width,
                            buttonSize.Height));
                    _cityEntry.Layout(GetBounds(AppConstants.StandardSpace, currentY, cityEntryWidth, heightItem));
                    
                }

                currentY += heightItem + AppConstants.StandardSpace;
            }

            // One extra space is added below the last row as bottom padding.
            return new Size(width, currentY + AppConstants.StandardSpace);
        }

        private string DistanceUnitName => DistanceUnit == PartnersViewModel.DistanceUnit.Km ? "km" : "mi";

        private string SearchLocationButtonText => $"{VelbeVik.Services.Language.LanguageExtensions.Localize("Partners_SearchByDistance")} ({DistanceUnitName})";

        /// <summary>
        /// Gives, for example, "&lt;= 1000 km" or "&lt;= 1000 mi", with the same bound as the
        /// validation rule and the Distance clamp.
        /// </summary>
        private string DistanceEntryErrorMessage => $"<= {1000} {DistanceUnitName}";

        /// <summary>
        /// Only the pair for the current mode stays visible; MakeDirty flags the header so layout
        /// reruns with the other row.
        /// </summary>
        private void ToggleSearchControls()
        {
            if (SearchMode == PartnerSearchMode.Location)
            {
                _searchCityButton.IsVisible = false;
                _cityEntry.IsVisible = false;
                _searchLocationButton.IsVisible = true;
                _distanceEntry.IsVisible = true;
            }
            else
            {
                _searchLocationButton.IsVisible = false;
                _distanceEntry.IsVisible = false;
                _searchCityButton.IsVisible = true;
                _cityEntry.IsVisible = true;
            }

            MakeDirty();
        }

        private PartnersViewModel.DistanceUnit _distanceUnit;

        /// <summary>
        /// Called on every mode change, so switching modes discards typed text, including the city
        /// prompt.
        /// </summary>
        private void ClearSearchEntries()
        {
            _distanceEntry.Clear();
            _cityEntry.Clear();
        }

        /// <summary>
        /// This guard repeats the CanExecute check, so the position search runs only with a valid
        /// distance, and only if the owner has set a command.
        /// </summary>
        private void SearchLocationAction()
        {
            if (_distanceEntry.HasError)
                return;

            SearchByPositionCommand?.Execute(null);
        }

        private void DistanceEntryOnHasErrorChanged(object sender, bool hasError)
        {
            _searchLocationButton.Command.ChangeCanExecute();
        }

        /// <summary>
        /// Only the first rule's message changes, matching the single distance rule; a null entry
        /// or an empty rule list leaves everything unchanged.
        /// </summary>
        private static void SetValidationRuleMessage(IValidable entry, string message)
        {
            if (entry?.ValidationRules?.Any() == true)
            {
                entry.ValidationRules[0].ErrorMessage = message;
            }
        }
    }
}
