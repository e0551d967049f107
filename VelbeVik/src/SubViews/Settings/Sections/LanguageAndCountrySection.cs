/*
 * Builds a settings section where the user picks a country, a language and, when the view model
 * allows it, a business stream. It also shows the content update download size as a spinner, a
 * refresh icon or a size text, plus a centered change button. Everything is wired when the binding
 * context becomes a SettingsViewModel: its events are subscribed, its commands are attached to the
 * buttons, and the pickers are filled from it. Picker changes go back to the view model through
 * OnCountryChanged, OnCountryLanguageChanged and CurrentBusinessStreamIndex. Sync and size events
 * toggle the spinner. Picker handlers are detached while the pickers are refilled, so programmatic
 * selections are not reported back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DRAVEVIO.DRASALIN.Common.Enums;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Picker = VelbeVik.Controls.Picker;

namespace VelbeVik.SubViews.Settings.Sections
{
    public class LanguageAndCountrySection : BaseSettingsSection
    {
        private readonly ActivityIndicator _activityIndicator;
        private readonly TileButton2 _changeButton;
        private readonly Picker _countryPicker;
        private readonly ExtendedLabel _countryTitle;
        private readonly ExtendedLabel _downloadSizeDescriptionLabel;
        private readonly ExtendedLabel _downloadSizeTextLabel;
        private readonly Picker _languagePicker;
        private readonly ExtendedLabel _languageTitle;
        private readonly IconButton _refreshDownloadSizeButton;
        private readonly ExtendedLabel _bussinessTitle;
        private readonly Picker _businessPicker;
        /// <summary>
        /// Kept in the same sorted order as _countryPicker.Items, so a picker SelectedIndex can be
        /// used directly as an index into this list to get the country code; _currentLanguageList
        /// mirrors _languagePicker the same way.
        /// </summary>
        private List<CountryItem> _currentCountryList;
        private List<LanguageItem> _currentLanguageList;

        /// <summary>
        /// The spinner's visibility is the state itself; the setter also starts or stops it and
        /// forces a relayout, because OnGoodLayout picks what the size row shows from this flag.
        /// </summary>
        private bool IndicatorActive
        {
            get => _activityIndicator.IsVisible;
            set
            {
                _activityIndicator.IsVisible = value;
                _activityIndicator.IsRunning = value;
                MakeDirty();
                ForceLayout();
            }
        }

        public LanguageAndCountrySection()
        {
            SectionTitle = "Language_And_Country".Localize();

            _countryTitle = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSTileTitle,
                TextColor = Colors.GrayTextColor(),
                Text = "CHOOSE_COUNTRY".Localize()
            };
            Children.Add(_countryTitle);

            _countryPicker = new Picker
            {
                AutomationId = "CountryPicker",
                FlowDirection = IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight
            };
            Children.Add(_countryPicker);

            _languageTitle = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSTileTitle,
                TextColor = Colors.GrayTextColor(),
                Text = "CHOOSE_LANGUAGE".Localize()
            };
            Children.Add(_languageTitle);

            _languagePicker = new Picker
            {
                AutomationId = "LanguagePicker",
                FlowDirection = IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight
            };
            Children.Add(_languagePicker);
            
            _bussinessTitle = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSTileTitle,
                TextColor = Colors.GrayTextColor(),
                Text = "CHOOSE_BUSINESS_STREAM".Localize()
            };
            Children.Add(_bussinessTitle);

            _businessPicker = new Picker
            {
                AutomationId = "BusinessStreamPicker",
                FlowDirection = IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight
            };
            Children.Add(_businessPicker);

            _changeButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Change_Button".Localize(),
                AutomationId = "CountryLanguageBtn"
            };
            Children.Add(_changeButton);

            _downloadSizeDescriptionLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Content_UpdateSize".Localize(),
            };
            Children.Add(_downloadSizeDescriptionLabel);

            _downloadSizeTextLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = string.Empty,
            };
            Children.Add(_downloadSizeTextLabel);

            // Starts visible and running, so the size row shows a spinner until UpdateSizeLoaded
            // or PortfolioSyncEnded turns it off.
            _activityIndicator = new ActivityIndicator
            {
                Color = Colors.Red,
                IsVisible = true,
                IsRunning = true,
            };

            Children.Add(_activityIndicator);

            // Hidden at first; OnGoodLayout shows it only when the spinner is off and there is no
            // size text.
            _refreshDownloadSizeButton = new IconButton()
            {
                Icon = SvgImageProvider.RefreshImageSource,
                IsVisible = false
            };

            // The click only switches to the spinner, on the main thread; the actual refresh comes
            // from the Command assigned in OnBindingContextChanged.
            _refreshDownloadSizeButton.Clicked += (sender, args) =>
            {
                Device.BeginInvokeOnMainThread(() => { IndicatorActive = true; });
            };

            Children.Add(_refreshDownloadSizeButton);
        }

        /// <summary>
        /// Measures every child first, then stacks them top to bottom below the base section
        /// height. Each title gets half the spacing below it and each picker gets full spacing,
        /// e.g. a 20-high title with Spacing 10 puts its picker 25 below the title's top.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var currentHeight = base.OnGoodLayout(width, height, shouldLayout, measureConstraint).Height;

            var countryTitleSize = _countryTitle.MeasureText(width, double.PositiveInfinity);

            var languageTitleSize = _languageTitle.MeasureText(width, double.PositiveInfinity);

            var businessTitleSize = _bussinessTitle.MeasureText(width, double.PositiveInfinity);

            var countryPickerSize = _countryPicker.Measure(width, double.PositiveInfinity).Request;

            var languagePickerSize = _languagePicker.Measure(width, double.PositiveInfinity).Request;
            
            var businessPickerSize = _businessPicker.Measure(width, double.PositiveInfinity).Request;

            var buttonSize = _changeButton.Measure(width, double.PositiveInfinity).Request;

            var downloadSizeDescriptionSize = _downloadSizeDescriptionLabel.Measure(width, double.PositiveInfinity).Request;

            var downloadSizeSize = _downloadSizeTextLabel.Measure(width, double.PositiveInfinity).Request;

            _countryTitle.Layout(GetBounds(0, currentHeight, countryTitleSize.Width, countryTitleSize.Height));
            currentHeight += countryTitleSize.Height + (Spacing / 2f);
            _countryPicker.Layout(GetBounds(0, currentHeight, width, countryPickerSize.Height));
            currentHeight += countryPickerSize.Height + Spacing;

            _languageTitle.Layout(GetBounds(0, currentHeight, languageTitleSize.Width, languageTitleSize.Height));
            currentHeight += languageTitleSize.Height + (Spacing / 2f);

            _languagePicker.Layout(GetBounds(0, currentHeight, width, languagePickerSize.Height));
            currentHeight += languagePickerSize.Height + Spacing;

            // The business title and picker are placed only while the picker is visible, and only
            // half spacing follows this picker instead of a full one.
            if (_businessPicker.IsVisible)
            {
                _bussinessTitle.Layout(GetBounds(0, currentHeight, businessTitleSize.Width, businessTitleSize.Height));
                currentHeight += businessTitleSize.Height + (Spacing / 2f);

                _businessPicker.Layout(GetBounds(0, currentHeight, width, businessPickerSize.Height));
                currentHeight += businessPickerSize.Height + Spacing / 2f;
            }

            // The description sits on the left, and the spinner, refresh icon or size text share
            // the same row on the right edge.
            _downloadSizeDescriptionLabel.Layout(GetBounds(0, currentHeight, downloadSizeDescriptionSize.Width, downloadSizeDescriptionSize.Height));

            if (IndicatorActive)
            {
                _refreshDownloadSizeButton.IsVisible = false;
                // The spinner takes the refresh icon's size and right-aligned spot; on Android it
                // is raised by a quarter of the icon height. E.g. with a 24x24 icon and width 300,
                // it lands at x 276 and y currentHeight minus 6.
                _activityIndicator.Layout(GetBounds(
                    width - _refreshDownloadSizeButton.Icon.ImageSize.Width,
                    currentHeight - (Device.RuntimePlatform == Device.Android
                        ? _refreshDownloadSizeButton.Icon.ImageSize.Height / 4f
                        : 0),
                    _refreshDownloadSizeButton.Icon.ImageSize.Width,
                    _refreshDownloadSizeButton.Icon.ImageSize.Height));

                // Parks the size label at a zero-size rectangle off the origin so it does not show
                // under the spinner.
                _downloadSizeTextLabel.Layout(GetBounds(-1, -1, 0, 0));
            }
            else
            {
                // With no spinner and no size text, the refresh icon is offered in the spot the
                // spinner would use.
                if (string.IsNullOrEmpty(_downloadSizeTextLabel.Text))
                {
                    _refreshDownloadSizeButton.IsVisible = true;
                    _refreshDownloadSizeButton.Layout(GetBounds(width - _refreshDownloadSizeButton.Icon.ImageSize.Width,
                        currentHeight - (Device.RuntimePlatform == Device.Android
                            ? _refreshDownloadSizeButton.Icon.ImageSize.Height / 4f
                            : 0),
                        _refreshDownloadSizeButton.Icon.ImageSize.Width,
                        _refreshDownloadSizeButton.Icon.ImageSize.Height));
                }
                else
                {
                    _refreshDownloadSizeButton.IsVisible = false;
                    _downloadSizeTextLabel.Layout(GetBounds(width - downloadSizeSize.Width, currentHeight, downloadSizeSize.Width, downloadSizeSize.Height));
                }
            }

            // The row height comes from the description label alone, not from the icon or the size
            // text.
            currentHeight += downloadSizeDescriptionSize.Height + Spacing;

            // Centers the button horizontally, e.g. a 120-wide button in width 300 starts at x 90.
            _changeButton.Layout(GetBounds((width - buttonSize.Width) / 2f, currentHeight, buttonSize.Width, buttonSize.Height));
            currentHeight += buttonSize.Height;

            return new Size(width, currentHeight);
        }

        protected override void OnBindingContextChanged()
        {
            // Any other kind of binding context leaves the section unwired.
            if (!(BindingContext is SettingsViewModel context))
                return;

            // Removing before adding keeps one subscription per event when the same view model is
            // set again.
            context.UpdateSizeLoaded -= ContextOnUpdateSizeLoaded;
            context.UpdateSizeLoaded += ContextOnUpdateSizeLoaded;

            context.CurrentBusinessStreamChanged -= ContextOnBusinessStreamChanged;
            context.CurrentBusinessStreamChanged += ContextOnBusinessStreamChanged;

            context.PortfolioSyncStarted -= ContextOnPortfolioSyncStarted;
            context.PortfolioSyncStarted += ContextOnPortfolioSyncStarted;

            context.PortfolioSyncEnded -= ContextOnPortfoliSyncEnded;
            context.PortfolioSyncEnded += ContextOnPortfoliSyncEnded;

            _changeButton.Command = context.ChooseLocalizationCommand;
            _refreshDownloadSizeButton.Command = context.RefreshDownloadSizeCommand;

            // The country and language pickers are filled before the business row's visibility is
            // decided.
            InitCountryAndLangCodePickers(context);

            if (context.CanShowBusinessStreamPicker)
            {
                ShowBusinessPicker();
            }
            else
            {
                HideBusinessPicker();
            }

            // Detached while the business picker is refilled, so setting SelectedIndex from
            // CurrentBusinessStreamIndex does not write the value straight back.
            _businessPicker.SelectedIndexChanged -= PickerOnIndexChanged;
            InitBusinessPicker(context);
            _businessPicker.SelectedIndexChanged += PickerOnIndexChanged;
        }

        private void ContextOnPortfoliSyncEnded(object sender, EventArgs e)
        {
            IndicatorActive = false;
        }

        private void ContextOnPortfolioSyncStarted(object sender, EventArgs e)
        {
            IndicatorActive = true;
        }

        private void ContextOnUpdateSizeLoaded(object sender, EventArgs eventArgs)
        {
            // The view model raising the event is read as the sender, not taken from
            // BindingContext.
            if (!(sender is SettingsViewModel context))
                return;

            // The label and icon are touched on the main thread; an empty UpdateSize leaves the
            // refresh icon showing instead of a size.
            Device.BeginInvokeOnMainThread(() =>
            {
                _refreshDownloadSizeButton.IsVisible = string.IsNullOrEmpty(context.UpdateSize);
                _downloadSizeTextLabel.Text = context.UpdateSize;
                IndicatorActive = false;
            });
        }

        /// <summary>
        /// A new business stream can change the available countries and languages, so both pickers
        /// are rebuilt and the resulting pair is pushed back to the view model.
        /// </summary>
        private void ContextOnBusinessStreamChanged(object sender, BusinessStream businessStream)
        {
            if (BindingContext is SettingsViewModel context)
            {
                InitCountryAndLangCodePickers(context);
                ChangeCountryAndLanguage();
            }
        }

        private void InitCountryAndLangCodePickers(SettingsViewModel context)
        {
            // Detaching first keeps the refills and SelectedIndex assignments below from running
            // the country and language change logic.
            _countryPicker.SelectedIndexChanged -= CountryPickerSelectedIndexChanged;
            _languagePicker.SelectedIndexChanged -= LanguagePickerOnSelectedIndexChanged;
            SetupCountryPicker(context.AvailableCountries);

            var countryCode = context.GetCurrentCountryCode();
            // Matching ignores case, so "de" matches an item with code "DE"; FindIndex gives -1
            // when the current code is absent, which leaves the picker with no selection.
            _countryPicker.SelectedIndex = _currentCountryList.FindIndex(country => country.CountryCode.Equals(countryCode, StringComparison.OrdinalIgnoreCase));

            SetupLanguagePicker(context.AvailableLanguages);

            var langCode = context.GetCurrentLanguageCode();
            _languagePicker.SelectedIndex = _currentLanguageList.FindIndex(languageItem => languageItem.LangCode.Equals(langCode, StringComparison.OrdinalIgnoreCase));

            _countryPicker.SelectedIndexChanged += CountryPickerSelectedIndexChanged;
            _languagePicker.SelectedIndexChanged += LanguagePickerOnSelectedIndexChanged;
        }

        private void LanguagePickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            ChangeCountryAndLanguage();
        }

        /// <summary>
        /// Runs only when both pickers have a selection. It clears the size text and shows the
        /// spinner, then sends the chosen country and language codes to the view model.
        /// </summary>
        private void ChangeCountryAndLanguage()
        {
            if (_languagePicker.SelectedIndex == -1 || _countryPicker.SelectedIndex == -1)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                IndicatorActive = true;
                _downloadSizeTextLabel.Text = string.Empty;
            });

            if (!(BindingContext is SettingsViewModel context))
                return;

            // Both codes are read through the lists that mirror the picker items, index for index.
            var countryCode = _currentCountryList[_countryPicker.SelectedIndex].CountryCode;
            var langCode = _currentLanguageList[_languagePicker.SelectedIndex].LangCode;

            context.OnCountryLanguageChanged(countryCode, langCode);
        }

        private void CountryPickerSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            if (!(BindingContext is SettingsViewModel context))
                return;

            // With no selection, the current country is found again by its "(CODE)" suffix, which
            // SetupCountryPicker puts on every item, e.g. code "FR" finds "France (FR)". This
            // match is case-sensitive, unlike the one in InitCountryAndLangCodePickers.
            if (_countryPicker.SelectedIndex < 0)
            {
                var currentCountryCode = context.GetCurrentCountryCode();
                var currentCountryName = _countryPicker.Items.FirstOrDefault(c => c.Contains($"({currentCountryCode})"));

                _countryPicker.SelectedIndex = _countryPicker.Items.IndexOf(currentCountryName);
            }

            var countryCode = _currentCountryList[_countryPicker.SelectedIndex].CountryCode;
            // The view model is told about the country first; AvailableLanguages is read only
            // after that call.
            context.OnCountryChanged(countryCode);

            SetupLanguagePicker(context.AvailableLanguages);

            // The default language's display name is looked up and matched against the picker
            // texts; if it is not found, the first language (index 0) is chosen.
            var randomLanguageForCountry = context.GetDefaultLanguageForCountry(countryCode);
            var languageToChange = context.AvailableLanguages.First(languageItem => languageItem.LangCode.Equals(randomLanguageForCountry, StringComparison.OrdinalIgnoreCase)).GetDisplayName().Localize();

            var index = _languagePicker.Items.IndexOf(languageToChange);
            index = index < 0 ? 0 : index;

            // The index is assigned only when it differs, so the language handler, and through it
            // ChangeCountryAndLanguage, runs only on a real change.
            if (_languagePicker.SelectedIndex != index)
            {
                _languagePicker.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Sorts by localized display name and fills the items in the same loop as the list, so
        /// item i always describes _currentCountryList[i].
        /// </summary>
        private void SetupCountryPicker(IEnumerable<CountryItem> countries)
        {
            if (_countryPicker.Items.Count > 0)
            {
                _countryPicker.Items.Clear();
            }

            _currentCountryList = countries.OrderBy(c => c.GetLocalizedDisplayName()).ToList();

            foreach (var country in _currentCountryList)
            {
                // The "Name (CODE)" text is what CountryPickerSelectedIndexChanged searches when
                // it restores a lost selection.
                _countryPicker.Items.Add($"{country.GetLocalizedDisplayName()} ({country.CountryCode})");
            }
        }

        private void SetupLanguagePicker(IEnumerable<LanguageItem> languages)
        {
            if (_languagePicker.Items.Count > 0)
            {
                _languagePicker.Items.Clear();
            }

            // Language items hold only the localized name, which is the text
            // CountryPickerSelectedIndexChanged compares against.
            _currentLanguageList = languages.OrderBy(l => l.GetLocalizedDisplayName()).ToList();

            foreach (var item in _currentLanguageList)
            {
                _languagePicker.Items.Add(item.GetLocalizedDisplayName());
            }
        }

        private void InitBusinessPicker(SettingsViewModel context)
        {
            _businessPicker.Items.Clear();
            // A null list of business stream texts is treated as empty.
            foreach (var text in context.AvailableBusinessStreamsTexts ?? Enumerable.Empty<string>())
            {
                _businessPicker.Items.Add(text);
            }

            // The view model's index is used as given, with no range check against the items just
            // added.
            _businessPicker.SelectedIndex = context.CurrentBusinessStreamIndex;
        }

        private void PickerOnIndexChanged(object sender, EventArgs e)
        {
            if (!(BindingContext is SettingsViewModel context))
                return;

            // Copies the picker index into the view model as is, including -1 when nothing is
            // selected.
            context.CurrentBusinessStreamIndex = _businessPicker.SelectedIndex;
        }
        private void ShowBusinessPicker()
        {
            _bussinessTitle.IsVisible = true;
            _businessPicker.IsVisible = true;
        }
        private void HideBusinessPicker()
        {
            _bussinessTitle.IsVisible = false;
            _businessPicker.IsVisible = false;
        }
    }
}
