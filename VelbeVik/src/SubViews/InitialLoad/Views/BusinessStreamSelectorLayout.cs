/*
 * Builds the first-run selection screen from header texts, a download-size readout with a spinner
 * and refresh button, and pickers for country, language and business stream, all laid out by
 * ChildrenStack. Once a BusinessStreamSelectorPageViewModel is bound, the pickers are filled from
 * its lists and the buttons get its commands. Picker changes go back to the view model through
 * OnCountryChanged, OnCountryLanguageChanged and CurrentBusinessStreamIndex. The view model
 * answers through UpdateSizeLoaded, which shows the size or the refresh button, and through
 * CurrentBusinessStreamChanged, which rebuilds the country and language pickers. Tapping the
 * header ten times adds extra launch buttons and sections that are built up front but kept out of
 * Children until then.
 */
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Settings.Sections;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using static Xamarin.Forms.ActivityIndicator;
using Picker = VelbeVik.Controls.Picker;

namespace VelbeVik.SubViews.InitialLoad.Views
{
    public class BusinessStreamSelectorLayout : TileButtonBase2
    {

        /// <summary>
        /// Title label; it also receives the taps that count toward the hidden controls, and from
        /// the fifth tap it shows how many taps remain.
        /// </summary>
        private readonly ExtendedLabel _header;
        private readonly ExtendedLabel _headerText;
        private readonly ActivityIndicator _activityIndicator;

        private readonly Picker _businessPicker;
        private readonly Picker _countryPicker;
        private readonly ExtendedLabel _downloadSizeDescriptionLabel;
        private readonly ExtendedLabel _downloadSizeTextLabel;
        private readonly Picker _languagePicker;

        private readonly TileButton2 _proceedButton;
        private readonly TileButton2 _navigateBackButton;

        /// <summary>
        /// Shown only when the view model reports no update size.
        /// </summary>
        private readonly IconButton _refreshDownloadSizeButton;
        // Hidden staging point
        private readonly TileButton2 _startUpdateFromProductionHiddenButton;
        /// <summary>
        /// These hidden buttons and the two sections below are created invisible and stay out of
        /// Children until the header has been tapped ten times.
        /// </summary>
        private readonly TileButton2 _startUpdateFromStagingHiddenButton;
        private readonly TileButton2 _startUpdateFromTestHiddenButton;
        private readonly TileButton2 _testTrackingModeButton;
        private readonly TileButton2 _sendSimpleLogButton;
        private readonly SelectCdnSection _selectCdnSection;
        private readonly SelectServerSection _selectServerSection;

        /// <summary>
        /// Countries in the same order as the country picker items, so picker index i maps to entry
        /// i; replaced each time the picker is rebuilt.
        /// </summary>
        private List<CountryItem> _currentCountryList;
        /// <summary>
        /// Same index-for-index mirror for the language picker items.
        /// </summary>
        private List<LanguageItem> _currentLanguageList;

        private const int MaxPickersWidth = 500;

        public BusinessStreamSelectorLayout()
        {
            _header = new ExtendedLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Colors.BaseTextColor(),
                FontStyle = FontStyleProvider.FSTitle,
                Text = "BusinessStreamSelector_HeaderTitle".Localize()
            };

            // Each tap on the title counts toward revealing the hidden controls.
            _header.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new DelegateCommand(OnShowHiddenMenuActionButtonClick)
            });

            Children.Add(_header);

            _headerText = new ExtendedLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Colors.BaseTextColor(),
                FontStyle = FontStyleProvider.FSLarger,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "BusinessStreamSelector_HeaderText".Localize()
            };
            Children.Add(_headerText);

            _downloadSizeDescriptionLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Content_UpdateSize".Localize()
            };
            Children.Add(_downloadSizeDescriptionLabel);

            _downloadSizeTextLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = string.Empty
            };
            Children.Add(_downloadSizeTextLabel);

            // The spinner starts running because the update size is not known until
            // UpdateSizeLoaded arrives.
            _activityIndicator = new ActivityIndicator
            {
                Color = Colors.Red,
                IsVisible = true,
                IsRunning = true
            };

            Children.Add(_activityIndicator);

            _refreshDownloadSizeButton = new IconButton
            {
                Icon = SvgImageProvider.RefreshImageSource,
                IsVisible = false,
            };

            // Only the local UI is reset here, hiding the button and restarting the spinner; the
            // reload itself is the view model command assigned in OnBindingContextChanged.
            _refreshDownloadSizeButton.Clicked += delegate
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _refreshDownloadSizeButton.IsVisible = false;
                    IndicatorActive = true;
                });
            };

            Children.Add(_refreshDownloadSizeButton);

            _countryPicker = new VelbeVik.Controls.Picker
            {
                AutomationId = "CountryPicker"
            };
            Children.Add(_countryPicker);

            _languagePicker = new VelbeVik.Controls.Picker
            {
                AutomationId = "LanguagePicker"
            };

            Children.Add(_languagePicker);

            _businessPicker = new VelbeVik.Controls.Picker
            {
                AutomationId = "BusinessStreamPicker"
            };

            Children.Add(_businessPicker);

            _proceedButton = new TileButton2
            {
                Text = "BusinessStreamSelector_ProceedButtonText".Localize(),
                Kind = TileButton2.TileButtonStyle.Engage
            };
            Children.Add(_proceedButton);

            _navigateBackButton = new TileButton2
            {
                Text = "BusinessStreamSelector_NavigateBackButtonText".Localize(),
                Kind = TileButton2.TileButtonStyle.WireFrame
            };
            Children.Add(_navigateBackButton);

            _selectCdnSection = new SelectCdnSection()
            {
                IsVisible = false
            };

            _selectServerSection = new SelectServerSection()
            {
                IsVisible = false
            };

            // The label is the localized launch text with an environment suffix, here Prod; the
            // staging and test buttons follow the same pattern.
            _startUpdateFromProductionHiddenButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.Engage,
                IsVisible = false,
                Text = "WelcomePage_LaunchWithoutLogin".Localize() + " - Prod"
            };

            _startUpdateFromStagingHiddenButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.Engage,
                IsVisible = false,
                Text = "WelcomePage_LaunchWithoutLogin".Localize() + " - Stage"
            };

            _startUpdateFromTestHiddenButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.Engage,
                IsVisible = false,
                Text = "WelcomePage_LaunchWithoutLogin".Localize() + " - Test"
            };

            _testTrackingModeButton = new TileButton2()
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Test tracking mode",
                IsVisible = false,
            };

            _sendSimpleLogButton = new TileButton2()
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Send Simple Log file",
                IsVisible = false,
            };
        }

        protected override bool IsDrawable => false;

        /// <summary>
        /// Measuring and placement of all current Children are handed to ChildrenStack.Layout with
        /// the width only, so height and constraint are not passed on; controls appended later by
        /// the header taps come after the existing ones in Children.
        /// </summary>
        protected override Xamarin.Forms.Size OnGoodLayout(double width, double height, bool shouldLayout, VelbeVik.Utilities.Layout.MeasureConstraint measureConstraint) =>
            VelbeVik.SubViews.Base.ChildrenStack.Layout(Children, width, shouldLayout);

        /// <summary>
        /// Counts header taps; it stops growing once the production button is visible, that is,
        /// after the tenth tap.
        /// </summary>
        private int _forceNonProdEnvironmentClicks = 0;
        private const int NumberOfClicksToShowHiddenInfo = 5;
        private const int NumberOfClicksToShowHiddenButton = 10;

        /// <summary>
        /// Tap five shows the title with (5) and tap nine with (1). On tap ten the production
        /// button is added, then the second block still sees the staging button hidden and adds
        /// both sections and the other hidden buttons, and the title shows (0). After that both
        /// guards are false and further taps do nothing.
        /// </summary>
        private void OnShowHiddenMenuActionButtonClick()
        {
            if (!_startUpdateFromProductionHiddenButton.IsVisible)
            {
                _forceNonProdEnvironmentClicks++;
                if (_forceNonProdEnvironmentClicks >= NumberOfClicksToShowHiddenInfo)
                {
                    // The title update is posted to the main thread and reads the counter when it
                    // runs, not when it is queued.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _header.Text = string.Format("{0} ({1})",
                            "BusinessStreamSelector_HeaderTitle".Localize(),
                            NumberOfClicksToShowHiddenButton - _forceNonProdEnvironmentClicks);
                    });
                }
                if (_forceNonProdEnvironmentClicks >= NumberOfClicksToShowHiddenButton)
                {
                    // The buttons join Children only here, so before this tap they take no part in
                    // layout.
                    Children.Add(_startUpdateFromProductionHiddenButton);
                    _startUpdateFromProductionHiddenButton.IsVisible = true;
                }
            }

            if (!_startUpdateFromStagingHiddenButton.IsVisible)
            {
                if (_forceNonProdEnvironmentClicks >= NumberOfClicksToShowHiddenInfo)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _header.Text = string.Format("{0} ({1})",
                            "BusinessStreamSelector_HeaderTitle".Localize(),
                            NumberOfClicksToShowHiddenButton - _forceNonProdEnvironmentClicks);
                    });

                    if (_forceNonProdEnvironmentClicks >= NumberOfClicksToShowHiddenButton)
                    {
                        Children.Add(_selectCdnSection);
                        _selectCdnSection.IsVisible = true;

                        Children.Add(_selectServerSection);
                        _selectServerSection.IsVisible = true;

                        Children.Add(_startUpdateFromStagingHiddenButton);
                        _startUpdateFromStagingHiddenButton.IsVisible = true;

                        Children.Add(_startUpdateFromTestHiddenButton);
                        _startUpdateFromTestHiddenButton.IsVisible = true;

                        Children.Add(_testTrackingModeButton);
                        _testTrackingModeButton.IsVisible = true;

                        Children.Add(_sendSimpleLogButton);
                        _sendSimpleLogButton.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Visibility and animation are switched together, so the getter can read visibility alone;
        /// the control is then marked dirty and invalidated so the changed child is picked up.
        /// </summary>
        private bool IndicatorActive
        {
            get => _activityIndicator.IsVisible;

            set
            {
                _activityIndicator.IsVisible = value;
                _activityIndicator.IsRunning = value;
                MakeDirty();
                Invalidate();
            }
        }

        protected override void OnBindingContextChanged()
        {
            // Any other binding context is ignored and the controls keep their previous state.
            if (!(BindingContext is ViewModels.BusinessStreamSelectorPageViewModel context))
            {
                return;
            }

            // Removing before adding keeps a single subscription when the same view model is bound
            // again.
            context.UpdateSizeLoaded -= ContextOnUpdateSizeLoaded;
            context.UpdateSizeLoaded += ContextOnUpdateSizeLoaded;

            context.CurrentBusinessStreamChanged -= ContextOnBusinessStreamChanged;
            context.CurrentBusinessStreamChanged += ContextOnBusinessStreamChanged;

            _refreshDownloadSizeButton.Command = context.RefreshDownloadSizeCommand;

            // Each init call also reselects the view model's current country, language and
            // business stream.
            InitCountryAndLangCodePickers(context);

            InitBusinessPicker(context);

            _businessPicker.IsVisible = context.CanShowBusinessStreamPicker;

            // When the business picker cannot be shown, the header switches to the external title
            // and text.
            if (context.CanShowBusinessStreamPicker)
            {
                _header.Text = "BusinessStreamSelector_HeaderTitle".Localize();
                _headerText.Text = "BusinessStreamSelector_HeaderText".Localize();
            }
            else
            {
                _header.Text = "BusinessStreamSelector_ExternalHeaderTitle".Localize();
                _headerText.Text = "BusinessStreamSelector_ExternalHeaderText".Localize();
            }

            // On the first binding this handler is attached only after InitBusinessPicker has set
            // the index, so that initial selection is not written back to the view model.
            _businessPicker.SelectedIndexChanged -= PickerOnIndexChanged;
            _businessPicker.SelectedIndexChanged += PickerOnIndexChanged;

            _proceedButton.Command = context.ProceedCommand;
            _navigateBackButton.Command = context.NavigateBackCommand;
            _startUpdateFromProductionHiddenButton.Command = context.StartUpdateFromProductionHiddenCommand;
            _startUpdateFromStagingHiddenButton.Command = context.StartUpdateFromStagingHiddenCommand;
            _startUpdateFromTestHiddenButton.Command = context.StartUpdateFromTestHiddenCommand;
            _testTrackingModeButton.Command = context.TestTrackingModeCommand;
            _sendSimpleLogButton.Command = context.SendSimpleLogCommand;
            // The hidden sections get this view model even while they are not in Children.
            _selectCdnSection.BindingContext = context;
            _selectServerSection.BindingContext = context;
        }

        /// <summary>
        /// Runs on UpdateSizeLoaded; the sender must be the view model, because UpdateSize is read
        /// from it.
        /// </summary>
        private void ContextOnUpdateSizeLoaded(object sender, EventArgs eventArgs)
        {
            if (!(sender is ViewModels.BusinessStreamSelectorPageViewModel context))
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                var downloadSize = context.UpdateSize;
                // A null size means no size is available, so the label is cleared and the refresh
                // button is shown and enabled; a value is formatted by SizeUtils.ConvertSize, and
                // the spinner stops in both cases.
                var refreshAvailable = !downloadSize.HasValue;
                _refreshDownloadSizeButton.IsVisible = refreshAvailable;
                _refreshDownloadSizeButton.IsEnabled = refreshAvailable;
                _downloadSizeTextLabel.Text = refreshAvailable ? string.Empty : SizeUtils.ConvertSize(downloadSize.Value);
                IndicatorActive = false;
            });
        }

        /// <summary>
        /// The country and language pickers are rebuilt from the view model's current lists, and
        /// the resulting pair is sent back, which restarts the size spinner.
        /// </summary>
        private void ContextOnBusinessStreamChanged(object sender, DRAVEVIO.DRASALIN.Common.Enums.BusinessStream businessStream)
        {
            if (BindingContext is ViewModels.BusinessStreamSelectorPageViewModel viewModel)
            {
                InitCountryAndLangCodePickers(viewModel);
                ChangeCountryAndLanguage();
            }
        }

        /// <summary>
        /// Handlers are detached while the pickers are cleared, refilled and reselected, so these
        /// programmatic changes neither call OnCountryChanged nor reset the language to a country
        /// default; they are reattached at the end.
        /// </summary>
        private void InitCountryAndLangCodePickers(ViewModels.BusinessStreamSelectorPageViewModel context)
        {
            _countryPicker.SelectedIndexChanged -= CountryPickerSelectedIndexChanged;
            _languagePicker.SelectedIndexChanged -= LanguagePickerOnSelectedIndexChanged;

            SetupCountryPicker(context.AvailableCountries);
            var countryCode = context.GetCurrentCountryCode();
            // FindIndex gives -1 when the current code is not in the list, which leaves no
            // selection; codes match case-insensitively, so "de" selects an entry with code "DE".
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

        private void ChangeCountryAndLanguage()
        {
            // No language or country selected means there is nothing to send.
            if (_languagePicker.SelectedIndex == -1 || _countryPicker.SelectedIndex == -1)
            {
                return;
            }

            // The size UI is reset and the spinner started before the view model is asked, because
            // its answer arrives later through UpdateSizeLoaded.
            Device.BeginInvokeOnMainThread(() =>
            {
                _refreshDownloadSizeButton.IsVisible = false;
                _refreshDownloadSizeButton.IsEnabled = false;
                _downloadSizeTextLabel.Text = string.Empty;
                IndicatorActive = true;
            });

            if (!(BindingContext is InitialLoad.ViewModels.BusinessStreamSelectorPageViewModel context))
            {
                return;
            }

            // Codes come from the mirror lists, not from the picker texts, which are display
            // names.
            var countryCode = _currentCountryList[_countryPicker.SelectedIndex].CountryCode;
            var langCode = _currentLanguageList[_languagePicker.SelectedIndex].LangCode;
            context.OnCountryLanguageChanged(countryCode, langCode);
        }

        /// <summary>
        /// Selecting a country tells the view model, rebuilds the language list read from it
        /// afterwards, and moves the language picker to that country's default language.
        /// </summary>
        private void CountryPickerSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            if (!(BindingContext is InitialLoad.ViewModels.BusinessStreamSelectorPageViewModel context))
            {
                return;
            }

            var countryCode = _currentCountryList[_countryPicker.SelectedIndex].CountryCode;

            context.OnCountryChanged(countryCode);

            SetupLanguagePicker(context.AvailableLanguages);
            var defaultLanguageCode = context.GetDefaultLanguageForCountry(countryCode);
            var selectedLanguage = context.AvailableLanguages.First(languageItem => languageItem.LangCode.Equals(defaultLanguageCode, StringComparison.OrdinalIgnoreCase));
            var selectedLanguageName = selectedLanguage.GetDisplayName().Localize();
            // The default language is found by its localized name among the picker items, and an
            // unknown name falls back to the first item; with items Deutsch, English, Français and
            // a default of fr, the index is 2.
            var languageIndex = _languagePicker.Items.IndexOf(selectedLanguageName);
            languageIndex = languageIndex < 0 ? 0 : languageIndex;
            // The index is set only when it differs, so the language handler, and with it
            // OnCountryLanguageChanged, runs only on a real change.
            if (_languagePicker.SelectedIndex != languageIndex)
            {
                _languagePicker.SelectedIndex = languageIndex;
            }
        }

        /// <summary>
        /// Clears the picker and refills it sorted by localized name, each item showing the name
        /// plus the code, e.g. "Germany (DE)"; the sorted list is kept so that indices line up.
        /// </summary>
        private void SetupCountryPicker(IEnumerable<CountryItem> countries)
        {
            if (_countryPicker.Items.Count > 0)
            {
                _countryPicker.Items.Clear();
            }

            _currentCountryList = countries
                                    .OrderBy(c => c.GetLocalizedDisplayName())
                                    .ToList();

            foreach (var country in _currentCountryList)
            {
                _countryPicker.Items.Add(country.GetLocalizedDisplayName() + $" ({country.CountryCode})");
            }
        }

        /// <summary>
        /// Same scheme for languages, but the items show the localized name only.
        /// </summary>
        private void SetupLanguagePicker(IEnumerable<LanguageItem> languages)
        {
            if (_languagePicker.Items.Count > 0)
            {
                _languagePicker.Items.Clear();
            }

            _currentLanguageList = languages.OrderBy(l => l.GetLocalizedDisplayName()).ToList();

            foreach (var language in _currentLanguageList)
            {
                _languagePicker.Items.Add(language.GetLocalizedDisplayName());
            }
        }

        /// <summary>
        /// A null text list leaves the picker empty, and the selection then comes from
        /// CurrentBusinessStreamIndex.
        /// </summary>
        private void InitBusinessPicker(InitialLoad.ViewModels.BusinessStreamSelectorPageViewModel context)
        {
            _businessPicker.Items.Clear();

            foreach (var businessStream in context.AvailableBusinessStreamsTexts ?? Enumerable.Empty<string>())
            {
                _businessPicker.Items.Add(businessStream);
            }

            _businessPicker.SelectedIndex = context.CurrentBusinessStreamIndex;
        }

        /// <summary>
        /// Writes the user's choice back to the view model as an index.
        /// </summary>
        private void PickerOnIndexChanged(object sender, EventArgs e)
        {
            if (!(BindingContext is ViewModels.BusinessStreamSelectorPageViewModel viewModel))
            {
                return;
            }

            viewModel.CurrentBusinessStreamIndex = _businessPicker.SelectedIndex;
        }
    }
}
