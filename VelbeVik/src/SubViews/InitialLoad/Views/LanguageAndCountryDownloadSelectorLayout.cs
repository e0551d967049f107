/*
 * Builds the first-run screen where the user picks a country and a language before content is
 * downloaded, and shows how large that download will be. When the view model is bound, the view
 * wires its commands, fills both pickers from the view model's lists and preselects the current
 * codes. A language pick sends both codes to the view model and shows a spinner until the
 * UpdateSizeLoaded event brings back a size or a null. OnGoodLayout stacks the controls top to
 * bottom and stores the logo and divider positions that Draw reads later, so Draw relies on a
 * layout pass having run. Tapping the header enough times adds a set of hidden controls to the
 * layout.
 */
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.SubViews.Settings.Sections;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Picker = VelbeVik.Controls.Picker;

namespace VelbeVik.SubViews.InitialLoad.Views
{
    /// <summary>
    /// Custom-laid-out tile whose children are positioned by hand in OnGoodLayout rather than by a
    /// stock layout container.
    /// </summary>
    public class LanguageAndCountryDownloadSelectorLayout : TileButtonBase2
    {
        /// <summary>
        /// Tap thresholds on the header: from the 5th tap the header shows a countdown, and on the
        /// 10th the hidden controls are added.
        /// </summary>
        private const int NumberOfClicksToShowHiddenInfo = 5;
        private const int NumberOfClicksToShowHiddenButton = 10;

        /// <summary>
        /// Controls created once in the constructor; OnGoodLayout gives each one its bounds on
        /// every pass.
        /// </summary>
        private readonly ActivityIndicator _activityIndicator;
        private readonly ExtendedLabel _welcomeHeader;
        private readonly ExtendedLabel _welcomeHeaderText;
        private readonly ExtendedLabel _downloadSizeDescriptionLabel;
        private readonly ExtendedLabel _downloadSizeTextLabel;
        private readonly ExtendedLabel _languageDetectedLabel;

        private readonly Picker _countryPicker;
        private readonly Picker _languagePicker;
        private readonly IconButton _refreshDownloadSizeButton;
        private readonly TileButton2 _startUpdateButton;
        private readonly TileButton2 _navigateBackButton;

        /// <summary>
        /// These controls are created hidden and are not in Children until
        /// ShowForceNonProdEnvironmentButton adds them, so OnGoodLayout skips them while IsVisible
        /// is false.
        /// </summary>
        private readonly TileButton2 _startUpdateFromProductionHiddenButton;
        private readonly TileButton2 _startUpdateFromStagingHiddenButton;
        private readonly TileButton2 _startUpdateFromTestHiddenButton;

        private readonly TileButton2 _testTrackingModeButton;
        private readonly TileButton2 _sendSimpleLogButton;

        private readonly SelectCdnSection _selectCdnSection;
        private readonly SelectServerSection _selectServerSection;

        /// <summary>
        /// Sorted copies of the view model's lists, kept in the same order as the picker items so a
        /// picker index can be mapped back to a code.
        /// </summary>
        private List<CountryItem> _currentCountryList;
        private List<LanguageItem> _currentLanguageList;
        /// <summary>
        /// Set in OnGoodLayout and read in Draw: the divider's y position and the logo's top
        /// offset.
        /// </summary>
        private int _linePosition;
        private int _logoPosition;
        /// <summary>
        /// Counts header taps; it stops growing once the production button is visible.
        /// </summary>
        private int _forceNonProdEnvironmentClicks;
        /// <summary>
        /// Records whether the last layout put the pickers side by side, so OnGoodLayout can tell
        /// when the arrangement changes.
        /// </summary>
        private bool _pickersOnSameLine;

        /// <summary>
        /// Reports true, with Draw supplying the logo and the divider line.
        /// </summary>
        protected override bool IsDrawable => true;

        public LanguageAndCountryDownloadSelectorLayout()
        {
            // Starts as side by side, so a first layout that must stack the pickers goes through
            // the LayoutHelper.LayoutTo branch.
            _pickersOnSameLine = true;
            BackgroundColor = Colors.BackgroundColor();
            // The header is also the hidden tap target: each tap runs
            // ShowForceNonProdEnvironmentButton.
            _welcomeHeader = new ExtendedLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontStyle = FontStyleProvider.FSHeader,
                GestureRecognizers =
                {
                    new TapGestureRecognizer {Command = new DelegateCommand(ShowForceNonProdEnvironmentButton)}
                }
            };
            Children.Add(_welcomeHeader);

            _welcomeHeaderText = new ExtendedLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontStyle = FontStyleProvider.FSMenuItem,
                LineBreakMode = LineBreakMode.WordWrap
            };
            Children.Add(_welcomeHeaderText);

            _languageDetectedLabel = new ExtendedLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontStyle = FontStyleProvider.FSStandard,
            };
            Children.Add(_languageDetectedLabel);

            _countryPicker = new Picker { AutomationId = "WelcomePage_countryPicker", TitleColor = Colors.BaseTextColor() };
            Children.Add(_countryPicker);

            _languagePicker = new Picker { AutomationId = "WelcomePage_languagePicker", TitleColor = Colors.BaseTextColor() };
            Children.Add(_languagePicker);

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

            // The indicator starts visible and running, so the first layout reserves the size slot
            // for the spinner until the first size result arrives.
            _activityIndicator = new ActivityIndicator { Color = Colors.Red, IsVisible = true, IsRunning = true };
            Children.Add(_activityIndicator);

            _startUpdateButton = new TileButton2 { AutomationId = "WelcomePage_LaunchWithoutLogin", Kind = TileButton2.TileButtonStyle.Engage };
            Children.Add(_startUpdateButton);

            // Hidden at first; ContextOnUpdateSizeLoaded shows it only when the size comes back
            // null.
            _refreshDownloadSizeButton = new IconButton
            {
                Icon = SvgImageProvider.RefreshImageSource,
                IsVisible = false
            };

            _refreshDownloadSizeButton.Clicked += RefreshDownloadSizeButtonClicked;

            Children.Add(_refreshDownloadSizeButton);

            // Made here, but left out of Children until the tap count reaches
            // NumberOfClicksToShowHiddenButton.
            _selectCdnSection = new SelectCdnSection { IsVisible = false };
            _selectServerSection = new SelectServerSection { IsVisible = false };
            _startUpdateFromProductionHiddenButton = new TileButton2 { Kind = @TileButton2.TileButtonStyle.Engage, IsVisible = false };
            _startUpdateFromStagingHiddenButton = new TileButton2 { Kind = @TileButton2.TileButtonStyle.Engage, IsVisible = false };
            _startUpdateFromTestHiddenButton = new TileButton2 { Kind = @TileButton2.TileButtonStyle.Engage, IsVisible = false };

            _testTrackingModeButton = new TileButton2 { Kind = @TileButton2.TileButtonStyle.WireFrame, WrapText = false, Text = "Test tracking mode", IsVisible = false };
            _sendSimpleLogButton = new TileButton2 { Kind = @TileButton2.TileButtonStyle.WireFrame, WrapText = false, Text = "Send Simple Log file", IsVisible = false };

            _navigateBackButton = new TileButton2 { Kind = @TileButton2.TileButtonStyle.WireFrame };
            Children.Add(_navigateBackButton);
        }

        /// <summary>
        /// Counts header taps and, on the 10th, adds every hidden control at once. Taps 1 to 4 only
        /// count; from tap 5 the header reads the localized title plus the taps left, for example
        /// "(5)" on tap 5 and "(1)" on tap 9. On tap 10 the first block adds the production button,
        /// and the second block, which checks the same counter, goes on to add the remaining hidden
        /// sections and buttons in the same call.
        /// </summary>
        private void ShowForceNonProdEnvironmentButton()
        {
            if (!_startUpdateFromProductionHiddenButton.IsVisible)
            {
                // The counter only rises while the production button is hidden, so after the
                // reveal further taps change nothing.
                _forceNonProdEnvironmentClicks++;
                if (_forceNonProdEnvironmentClicks < NumberOfClicksToShowHiddenInfo)
                {
                    return;
                }
                // The header update is posted to the main thread; the countdown is
                // NumberOfClicksToShowHiddenButton minus the taps so far.
                Device.BeginInvokeOnMainThread(() => _welcomeHeader.Text = string.Format("{0} ({1})", "WelcomePage_Header".Localize(), (NumberOfClicksToShowHiddenButton - _forceNonProdEnvironmentClicks)));
                if (_forceNonProdEnvironmentClicks < NumberOfClicksToShowHiddenButton)
                {
                    return;
                }

                // The button is added to Children and then made visible; OnGoodLayout lays it out
                // only while IsVisible is true.
                Children.Add(_startUpdateFromProductionHiddenButton);
                _startUpdateFromProductionHiddenButton.IsVisible = true;
            }

            // No increment here: on tap 10 this block sees the same count as the block above, so
            // both reveals happen on the same tap.
            if (!_startUpdateFromStagingHiddenButton.IsVisible)
            {
                if (_forceNonProdEnvironmentClicks < NumberOfClicksToShowHiddenInfo)
                {
                    return;
                }
                // Repeats the header update from the block above; on tap 10 both show "(0)".
                Device.BeginInvokeOnMainThread(() => _welcomeHeader.Text = string.Format("{0} ({1})", "WelcomePage_Header".Localize(), (NumberOfClicksToShowHiddenButton - _forceNonProdEnvironmentClicks)));
                if (_forceNonProdEnvironmentClicks < NumberOfClicksToShowHiddenButton)
                {
                    return;
                }

                // These controls are added in the same order in which OnGoodLayout stacks them
                // below the divider.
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

        /// <summary>
        /// Maps the picker index back through the sorted list; with no selection (index -1) the
        /// code is null.
        /// </summary>
        private string SelectedCountryCode => _countryPicker.SelectedIndex >= 0 ? _currentCountryList[_countryPicker.SelectedIndex].CountryCode : null;
        private string SelectedLanguageCode => _languagePicker.SelectedIndex >= 0 ? _currentLanguageList[_languagePicker.SelectedIndex].LangCode : null;

        /// <summary>
        /// The getter reads visibility right away, but the setter posts its work to the main
        /// thread, so a read just after a set can still see the old value.
        /// </summary>
        private bool IndicatorActive
        {
            get => _activityIndicator.IsVisible;
            // Visibility and running state move together, followed by MakeDirty and Invalidate
            // from the base class, because OnGoodLayout decides between spinner and size label
            // from IndicatorActive.
            set => Device.BeginInvokeOnMainThread(() =>
            {
                _activityIndicator.IsVisible = value;
                _activityIndicator.IsRunning = value;
                MakeDirty();
                Invalidate();
            });
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context is ignored, and nothing is wired.
            if (!(BindingContext is LanguageAndCountryDownloadSelectorPageViewModel context))
            {
                return;
            }
            // Removing before adding keeps a single subscription when the same view model is bound
            // more than once.
            context.UpdateSizeLoaded -= ContextOnUpdateSizeLoaded;
            context.UpdateSizeLoaded += ContextOnUpdateSizeLoaded;

            context.SelectedConfigurationReloaded -= ReloadSelectedConfiguration;
            context.SelectedConfigurationReloaded += ReloadSelectedConfiguration;

            // Each button runs the matching view-model command; the hidden buttons get theirs now
            // even though they are not yet shown.
            _startUpdateButton.Command = context.StartUpdateCommand;
            _startUpdateFromProductionHiddenButton.Command = context.StartUpdateFromProductionHiddenCommand;
            _startUpdateFromStagingHiddenButton.Command = context.StartUpdateFromStagingHiddenCommand;
            _startUpdateFromTestHiddenButton.Command = context.StartUpdateFromTestHiddenCommand;
            _refreshDownloadSizeButton.Command = context.RefreshDownloadSizeCommand;
            _navigateBackButton.Command = context.NavigateBackCommand;

            _testTrackingModeButton.Command = context.TestTrackingModeCommand;
            _sendSimpleLogButton.Command = context.SendSimpleLogCommand;

            // The CDN and server sections share this view model as their own binding context.
            _selectCdnSection.BindingContext = context;
            _selectServerSection.BindingContext = context;

            // The pickers are filled before SetupTranslations sets their titles and the other
            // labels.
            InitCountryAndLangCodePickers(context);
            SetupTranslations();
        }

        /// <summary>
        /// Selects the view model's current country and language again in the existing lists
        /// without rebuilding them; a code not in the list gives FindIndex -1, which leaves no
        /// selection.
        /// </summary>
        private void ReloadSelectedConfiguration(object sender, EventArgs eventArgs)
        {
            if (!(BindingContext is LanguageAndCountryDownloadSelectorPageViewModel viewModel))
            {
                return;
            }

            string countryCode = viewModel.GetCurrentCountryCode();
            string languageCode = viewModel.GetCurrentLanguageCode();

            // The match ignores case, so "de" and "DE" find the same item.
            _countryPicker.SelectedIndex = _currentCountryList.FindIndex(country => country.CountryCode.Equals(countryCode, StringComparison.OrdinalIgnoreCase));
            _languagePicker.SelectedIndex = _currentLanguageList.FindIndex(languageItem => languageItem.LangCode.Equals(languageCode, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets the download size from the view model; a null UpdateSize means no size is known and
        /// the refresh button is offered instead.
        /// </summary>
        private void ContextOnUpdateSizeLoaded(object sender, EventArgs eventArgs)
        {
            if (!(sender is LanguageAndCountryDownloadSelectorPageViewModel context))
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // Worked case: a non-null UpdateSize hides and disables the refresh button and
                // puts SizeUtils.ConvertSize's text in the label; a null shows the button and
                // clears the label.
                var isVisible = context.UpdateSize == null;
                _refreshDownloadSizeButton.IsVisible = isVisible;
                _refreshDownloadSizeButton.IsEnabled = isVisible;
                // UpdateSize.Value is only read when UpdateSize has a value; the ternary guards it.
                _downloadSizeTextLabel.Text = (isVisible ? string.Empty : SizeUtils.ConvertSize(context.UpdateSize.Value));

                // Download size check complete, disable activity indicator.
                IndicatorActive = false;

            });
        }

        /// <summary>
        /// Fills every visible text from the localized keys; the production, staging and test
        /// buttons reuse the launch text with a fixed suffix.
        /// </summary>
        private void SetupTranslations()
        {
            _welcomeHeader.Text = "WelcomePage_Header".Localize();
            _welcomeHeaderText.Text = "WelcomePage_ConnectDescription".Localize();
            _languageDetectedLabel.Text = "WelcomePage_LanguageDetected".Localize();

            _countryPicker.Title = "Settings_Country_Title".Localize();
            _languagePicker.Title = "Settings_Language_Title".Localize();
            _startUpdateButton.Text = "WelcomePage_LaunchWithoutLogin".Localize();
            _startUpdateFromProductionHiddenButton.Text = "WelcomePage_LaunchWithoutLogin".Localize() + " - Prod";
            _downloadSizeDescriptionLabel.Text = "Content_UpdateSize".Localize();
            _startUpdateFromStagingHiddenButton.Text = "WelcomePage_LaunchWithoutLogin".Localize() + " - Stage";
            _startUpdateFromTestHiddenButton.Text = "WelcomePage_LaunchWithoutLogin".Localize() + " - Test";
            _navigateBackButton.Text = "WelcomePage_NavigateBackButtonText".Localize();
        }

        /// <summary>
        /// The current codes are read before the pickers are rebuilt, and the index handlers are
        /// attached last, so on the first binding setting the starting selections runs no handler.
        /// </summary>
        private void InitCountryAndLangCodePickers(LanguageAndCountryDownloadSelectorPageViewModel context)
        {
            string countryCode = context.GetCurrentCountryCode();
            string languageCode = context.GetCurrentLanguageCode();

            // Each list is rebuilt and sorted before FindIndex runs, so the index found matches
            // the sorted order of the items.
            SetupCountryPicker(context.AvailableCountries);
            _countryPicker.SelectedIndex = _currentCountryList.FindIndex(country => country.CountryCode.Equals(countryCode, StringComparison.OrdinalIgnoreCase));

            SetupLanguagePicker(context.AvailableLanguages);
            _languagePicker.SelectedIndex = _currentLanguageList.FindIndex(languageItem => languageItem.LangCode.Equals(languageCode, StringComparison.OrdinalIgnoreCase));

            // Removing before adding keeps one handler per picker across repeated bindings.
            _countryPicker.SelectedIndexChanged -= CountryPickerSelectedIndexChanged;
            _countryPicker.SelectedIndexChanged += CountryPickerSelectedIndexChanged;

            _languagePicker.SelectedIndexChanged -= LanguagePicker_SelectedIndexChanged;
            _languagePicker.SelectedIndexChanged += LanguagePicker_SelectedIndexChanged;
        }

        /// <summary>
        /// A new country is sent to the view model first, so its AvailableLanguages is already
        /// updated when the language picker is refilled from it.
        /// </summary>
        private void CountryPickerSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            if (!(BindingContext is LanguageAndCountryDownloadSelectorPageViewModel viewModel))
            {
                return;
            }

            viewModel.OnCountryChanged(SelectedCountryCode);
            // The refill clears the language items, so the old language selection does not carry
            // over.
            SetupLanguagePicker(viewModel.AvailableLanguages);

            // Looks up the default language for the chosen country and then finds that language's
            // localized display name among the picker items, which SetupLanguagePicker built from
            // the same localized names.
            var defaultLanguage = viewModel.GetDefaultLanguageForCountry(SelectedCountryCode);
            var indexOfDefaultLanguage = viewModel.AvailableLanguages.First(languageItem => languageItem.LangCode.Equals(defaultLanguage, StringComparison.OrdinalIgnoreCase)).GetDisplayName().Localize();
            var newDefaultLanguage = _languagePicker.Items.IndexOf(indexOfDefaultLanguage);
            // A name not found gives -1, and the comparison then treats it as index 0.
            newDefaultLanguage = newDefaultLanguage < 0 ? 0 : newDefaultLanguage;
            if (_languagePicker.SelectedIndex != newDefaultLanguage)
            {
                // The selection is set only when it differs, and setting it runs
                // LanguagePicker_SelectedIndexChanged, which starts a new size request.
                _languagePicker.SelectedIndex = _languagePicker.Items.IndexOf(indexOfDefaultLanguage);
            }
        }

        /// <summary>
        /// Index -1, as when the items are cleared during a refill, is skipped, so no size request
        /// goes out without a language.
        /// </summary>
        private void LanguagePicker_SelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            if (_languagePicker.SelectedIndex != -1)
            {
                // The row is reset on the main thread: the refresh button is hidden and disabled,
                // the old size is cleared and the spinner starts. Then both selected codes go to
                // the view model, and ContextOnUpdateSizeLoaded turns the spinner off when the
                // result comes.
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        _refreshDownloadSizeButton.IsVisible = false;
                        _refreshDownloadSizeButton.IsEnabled = false;
                        _downloadSizeTextLabel.Text = string.Empty;
                        IndicatorActive = true;
                    });
                (BindingContext as LanguageAndCountryDownloadSelectorPageViewModel)?.OnCountryLanguageChanged(SelectedCountryCode, SelectedLanguageCode);
            }
        }

        /// <summary>
        /// Replaces the items and _currentCountryList together so that item i always stands for
        /// _currentCountryList[i], which SelectedCountryCode relies on.
        /// </summary>
        private void SetupCountryPicker(IEnumerable<CountryItem> countries)
        {
            if (_countryPicker.Items.Count > 0)
            {
                _countryPicker.Items.Clear();
            }

            // Sorted by localized display name, so the order follows the current UI language
            // rather than the codes.
            _currentCountryList = countries.OrderBy(c => c.GetDisplayName().Localize()).ToList();
            foreach (CountryItem country in _currentCountryList)
            {
                // Each item shows the name and the code, for example a localized name followed by
                // " (SE)".
                _countryPicker.Items.Add(country.GetDisplayName().Localize() + " (" + country.CountryCode + ")");
            }
        }

        /// <summary>
        /// Same pairing as the country picker: item i is _currentLanguageList[i]. The items hold
        /// only the localized name, which the default-language lookup in
        /// CountryPickerSelectedIndexChanged matches against.
        /// </summary>
        private void SetupLanguagePicker(IEnumerable<LanguageItem> languages)
        {
            if (_languagePicker.Items.Count > 0)
            {
                _languagePicker.Items.Clear();
            }

            _currentLanguageList = languages.OrderBy(l => l.GetDisplayName().Localize()).ToList();
            foreach (LanguageItem language in _currentLanguageList)
            {
                _languagePicker.Items.Add(language.GetDisplayName().Localize());
            }
        }

        /// <summary>
        /// Paints behind the child controls: the big logo centred horizontally at _logoPosition,
        /// and a divider at _linePosition. Both values come from the last OnGoodLayout pass.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            e.Surface.Canvas.Clear();
            SvgImageProvider.LogoBigImageSource.DrawIcon(e.Surface.Canvas, true, new SKPoint(((float)Width - SvgImageProvider.LogoBigImageSource.ImageSize.Width) / 2, _logoPosition));

            // The layout position goes through EmptyTileButton.ScaleDimension to get a canvas y,
            // and half a unit is added to it.
            float lineY = EmptyTileButton.ScaleDimension(_linePosition) + 0.5f;
            // The line leaves an eighth of the surface width free on each side; for an 800-wide
            // surface it runs from 100 to 700.
            int lineOffset = e.Info.Rect.Width / 8;
            e.Surface.Canvas.DrawLine(new SKPoint(lineOffset, lineY), new SKPoint(e.Info.Rect.Right - lineOffset, lineY), Colors.BorderColor().ToSKColor().ToPaint());
        }

        /// <summary>
        /// Places every child from the top down in one pass, keeping a running yPos, and returns
        /// the full width with the final yPos as the height.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double yPos = 0;
            double margin;

            // Side margin: a fixed content margin on compact layouts, otherwise a fifth (portrait)
            // or a quarter (landscape) of the width, rounded down to a multiple of 4. For example,
            // width 375 in portrait gives 75, minus 75 % 4 = 3, so 72.
            if (AppConstants.IsCompact)
            {
                margin = AppConstants.ContentMargin;
            }
            else if (AppConstants.IsPortrait)
            {
                margin = (int)(width / 5) - (int)(width / 5) % 4;
            }
            else
            {
                margin = (int)(width / 4) - (int)(width / 4) % 4;
            }

            // With width 375 and margin 72, the text and button area is 231 wide.
            var contentWidth = width - margin * 2;

            double widthConstraint = width;
            if (!AppConstants.IsPortrait)
            {
                widthConstraint *= .5;
            }

            // Only the height of this size is used: the logo area is 96 high on compact layouts
            // and 144 otherwise, and the logo is drawn a third of the way down, at 32 or 48.
            Size size =
                AppConstants.IsCompact
                    ? new Size(widthConstraint, 96)
                    : new Size(widthConstraint, 144);

            _logoPosition = (int)size.Height / 3;
            yPos += size.Height + AppConstants.StandardSpace;

            // Each of the three header labels is measured against contentWidth, centred, and
            // followed by StandardSpace.
            size = _welcomeHeader.MeasureText(contentWidth, double.PositiveInfinity);
            _welcomeHeader.Layout(GetBounds((width - size.Width) / 2, yPos, size.Width, size.Height));
            yPos += size.Height + AppConstants.StandardSpace;

            size = _welcomeHeaderText.MeasureText(contentWidth, double.PositiveInfinity);
            _welcomeHeaderText.Layout(GetBounds((width - size.Width) / 2, yPos, size.Width, size.Height));
            yPos += size.Height + AppConstants.StandardSpace;

            size = _languageDetectedLabel.MeasureText(contentWidth, double.PositiveInfinity);
            _languageDetectedLabel.Layout(GetBounds((width - size.Width) / 2, yPos, size.Width, size.Height));
            yPos += size.Height + AppConstants.StandardSpace;

            // Half of contentWidth minus the gap is each picker's width when the two share a row;
            // with 231 and a gap of 8, each gets 111.5.
            float itemPadding = AppConstants.StandardSpace;
            var sideBySide = (contentWidth - itemPadding) / 2;

            var countryPickerSize = _countryPicker.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;
            var languagePickerSize = _languagePicker.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;

            var pickerHeight = Math.Max(countryPickerSize.Height, languagePickerSize.Height);

            // If the wider picker does not fit in half the row, the pickers are stacked; otherwise
            // they sit side by side.
            if (sideBySide < Math.Max(countryPickerSize.Width, languagePickerSize.Width))
            {
                // The previous layout was side by side, so the pickers are moved to their stacked
                // places with LayoutHelper.LayoutTo, each sideBySide * 2 wide.
                if (_pickersOnSameLine)
                {
                    LayoutHelper.LayoutTo(_countryPicker, GetBounds(margin, yPos, sideBySide * 2, pickerHeight));
                    yPos += pickerHeight;

                    LayoutHelper.LayoutTo(_languagePicker, GetBounds(margin, yPos, sideBySide * 2, pickerHeight));
                    yPos += pickerHeight;
                }
                else
                {
                    // Already stacked, so plain Layout is used, with width - 2 * margin as the
                    // width.
                    _countryPicker.Layout(GetBounds(margin, yPos, width - 2 * margin, pickerHeight));
                    yPos += pickerHeight;

                    _languagePicker.Layout(GetBounds(margin,
                        yPos,
                        width - 2 * margin,
                        pickerHeight));
                    yPos += pickerHeight;
                }
                // Records the stacked state so the next pass can tell whether the arrangement
                // changed.
                _pickersOnSameLine = false;
            }
            else
            {
                // Already side by side: plain Layout, with the language picker after the country
                // picker and the gap.
                if (_pickersOnSameLine)
                {
                    _countryPicker.Layout(GetBounds(margin, yPos, sideBySide, pickerHeight));
                    _languagePicker.Layout(GetBounds(margin + sideBySide + itemPadding,
                        yPos,
                        sideBySide,
                        pickerHeight));
                }
                else
                {
                    // Changing from stacked to side by side goes through LayoutHelper.LayoutTo.
                    LayoutHelper.LayoutTo(_countryPicker, GetBounds(margin, yPos, sideBySide, pickerHeight));

                    LayoutHelper.LayoutTo(_languagePicker,
                        GetBounds(margin + sideBySide + itemPadding,
                            yPos,
                            sideBySide,
                            pickerHeight));
                }
                _pickersOnSameLine = true;
                // The side-by-side row adds one picker height; the stacked branches added two.
                yPos += pickerHeight;
            }

            // The description label sits at the left margin, and the spinner, size text or refresh
            // button shares its row at the right margin.
            yPos += AppConstants.StandardSpace;
            size = _downloadSizeDescriptionLabel.MeasureText(contentWidth, double.PositiveInfinity);
            _downloadSizeDescriptionLabel.Layout(GetBounds(margin, yPos, size.Width, size.Height));

            // While loading, the spinner takes the refresh icon's size and place at the right
            // edge; on Android it is raised by a quarter of the icon height.
            if (IndicatorActive)
            {
                _activityIndicator.Layout(GetBounds(
                    width - margin - _refreshDownloadSizeButton.Icon.ImageSize.Width,
                    yPos - (Device.RuntimePlatform == "Android" ? _refreshDownloadSizeButton.Icon.ImageSize.Height / 4 : 0),
                    _refreshDownloadSizeButton.Icon.ImageSize.Width,
                    _refreshDownloadSizeButton.Icon.ImageSize.Height));

                // Bounds of (-1, -1, 0, 0) give the size label no area while the spinner is shown.
                _downloadSizeTextLabel.Layout(GetBounds(-1, -1, 0, 0));
            }
            else
            {
                // When not loading, the spinner gets no area, and the right side shows either the
                // refresh button (no size text) or the size text right-aligned.
                _activityIndicator.Layout(GetBounds(-1, -1, 0, 0));
                size = _downloadSizeTextLabel.MeasureText(contentWidth, double.PositiveInfinity);
                if (string.IsNullOrEmpty(_downloadSizeTextLabel.Text))
                {
                    _refreshDownloadSizeButton.Layout(GetBounds(
                        width - margin - _refreshDownloadSizeButton.Icon.ImageSize.Width,
                        yPos,
                        _refreshDownloadSizeButton.Icon.ImageSize.Width,
                        _refreshDownloadSizeButton.Icon.ImageSize.Height));
                }
                else
                {
                    _downloadSizeTextLabel.Layout(GetBounds(width - margin - size.Width, yPos, size.Width, size.Height));
                }
            }

            // The row height is whichever size was measured last: the description label while
            // loading, or the size label otherwise.
            yPos += size.Height + AppConstants.ContentMargin;

            // Both main buttons share one width, the larger of their measured widths and
            // AppConstants.MinimumButtonWidth, and are centred one above the other.
            Size startUpdateButtonSize = _startUpdateButton.GoodMeasure(contentWidth, double.PositiveInfinity, MeasureConstraint.WidthAndHeightUpTo);
            Size navigateBackButtonSize = _navigateBackButton.GoodMeasure(contentWidth, double.PositiveInfinity, MeasureConstraint.WidthAndHeightUpTo);
            double maxButtonWidth = Math.Max(Math.Max(startUpdateButtonSize.Width, navigateBackButtonSize.Width), AppConstants.MinimumButtonWidth);

            _startUpdateButton.Layout(GetBounds((width - maxButtonWidth) / 2, yPos, maxButtonWidth, startUpdateButtonSize.Height));
            yPos += startUpdateButtonSize.Height + AppConstants.StandardSpace;

            _navigateBackButton.Layout(GetBounds((width - maxButtonWidth) / 2, yPos, maxButtonWidth, navigateBackButtonSize.Height));
            yPos += navigateBackButtonSize.Height;

            // The divider y is saved for Draw, with a ContentMargin gap above and below it.
            yPos += AppConstants.ContentMargin;
            _linePosition = (int)yPos;
            yPos += AppConstants.ContentMargin;

            // Each hidden control is measured, centred and given space only while visible, in the
            // same order in which they were added.
            if (_selectCdnSection.IsVisible)
            {
                Size cdnMenuSize = _selectCdnSection.Measure(contentWidth, double.PositiveInfinity).Request;
                _selectCdnSection.Layout(GetBounds((width - cdnMenuSize.Width) / 2, yPos, cdnMenuSize.Width, cdnMenuSize.Height));

                yPos += cdnMenuSize.Height + AppConstants.ContentMargin;
            }

            if (_selectServerSection.IsVisible)
            {
                Size serverMenuSize = _selectServerSection.Measure(contentWidth, double.PositiveInfinity).Request;
                _selectServerSection.Layout(GetBounds((width - serverMenuSize.Width) / 2, yPos, serverMenuSize.Width, serverMenuSize.Height));

                yPos += serverMenuSize.Height + AppConstants.ContentMargin;
            }

            if (_startUpdateFromProductionHiddenButton.IsVisible)
            {
                Size startUpdateButtonSize3 = _startUpdateFromProductionHiddenButton.GoodMeasure(contentWidth, double.PositiveInfinity, MeasureConstraint.WidthAndHeightUpTo);
                _startUpdateFromProductionHiddenButton.Layout(GetBounds((width - startUpdateButtonSize3.Width) / 2, yPos, startUpdateButtonSize3.Width, startUpdateButtonSize3.Height));
                yPos += startUpdateButtonSize3.Height + AppConstants.ContentMargin;
            }

            if (_startUpdateFromStagingHiddenButton.IsVisible)
            {
                Size startUpdateButtonSize2 = _startUpdateFromStagingHiddenButton.GoodMeasure(contentWidth, double.PositiveInfinity, MeasureConstraint.WidthAndHeightUpTo);
                _startUpdateFromStagingHiddenButton.Layout(GetBounds((width - startUpdateButtonSize2.Width) / 2, yPos, startUpdateButtonSize2.Width, startUpdateButtonSize2.Height));
                yPos += startUpdateButtonSize2.Height + AppConstants.ContentMargin;
            }

            if (_startUpdateFromTestHiddenButton.IsVisible)
            {
                Size startUpdateButtonSize2 = _startUpdateFromTestHiddenButton.GoodMeasure(contentWidth, double.PositiveInfinity, MeasureConstraint.WidthAndHeightUpTo);
                _startUpdateFromTestHiddenButton.Layout(GetBounds((width - startUpdateButtonSize2.Width) / 2, yPos, startUpdateButtonSize2.Width, startUpdateButtonSize2.Height));
                yPos += startUpdateButtonSize2.Height + AppConstants.ContentMargin;
            }

            if (_testTrackingModeButton.IsVisible)
            {
                Size testTrackingModeButtonSize = _testTrackingModeButton.GoodMeasure(contentWidth, double.PositiveInfinity, MeasureConstraint.WidthAndHeightUpTo);
                _testTrackingModeButton.Layout(GetBounds((width - testTrackingModeButtonSize.Width) / 2, yPos, testTrackingModeButtonSize.Width, testTrackingModeButtonSize.Height));
                yPos += testTrackingModeButtonSize.Height + AppConstants.ContentMargin;
            }

            if (_sendSimpleLogButton.IsVisible)
            {
                Size sendSimpleLogButtonSize = _sendSimpleLogButton.GoodMeasure(contentWidth, double.PositiveInfinity, MeasureConstraint.WidthAndHeightUpTo);
                _sendSimpleLogButton.Layout(GetBounds((width - sendSimpleLogButtonSize.Width) / 2, yPos, sendSimpleLogButtonSize.Width, sendSimpleLogButtonSize.Height));
                yPos += sendSimpleLogButtonSize.Height + AppConstants.ContentMargin;
            }

            // The returned height is the full stacked content, including any hidden controls that
            // are now shown.
            return new Size(width, yPos);
        }

        /// <summary>
        /// Updates only the view: hides the refresh button and shows the spinner until
        /// ContextOnUpdateSizeLoaded reports a result again.
        /// </summary>
        void RefreshDownloadSizeButtonClicked(object sender, EventArgs args)
        {
            _refreshDownloadSizeButton.IsVisible = false;
            IndicatorActive = true;
        }
    }
}
