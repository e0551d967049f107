/*
 * Builds a search header: a query entry with a close button, a row of tab buttons (general,
 * documentation, trainings, EFinder) with a red marker under the active tab, and buttons that
 * depend on the section, plus a language picker shown when advanced search is expanded. All state
 * comes from the TopBarViewModel set as BindingContext: OnBindingContextChanged wires commands and
 * handlers, and Cleanup detaches them. Each tab command sets _busyNavigation, adjusts which
 * buttons are visible, plays a press animation, navigates through the context, then slides the
 * marker and clears the flag. Toggling advanced search flips _advancedSearchExtended, invalidates
 * measure and raises OnResize, after which OnGoodLayout stacks the rows and returns the new
 * height.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Controls.Other;
using VelbeVik.Controls.TopBar;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Training;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using AbsoluteLayout = VelbeVik.SubViews.Base.AbsoluteLayout;
using Image = Xamarin.Forms.Image;
using Line = Xamarin.Forms.Shapes.Line;

namespace VelbeVik.Controls.Headers
{
    /// <summary>
    /// Layout is computed in the OnGoodLayout override and the entry underline is painted in Draw;
    /// the control holds no view model of its own and reads everything through _context.
    /// </summary>
    public class SearchHeader : TileButtonBase2, IResizable
    {
        private readonly GoToButton _advancedButton;
        private readonly GoToButton _documentationFiltersButton;
        private readonly IconButton _backButton;
        private readonly DownloadManagerTopBarButton _documentationDownloadManagerButton;
        /// <summary>
        /// Guards writes to _busyNavigation from the command bodies and the back handler; the
        /// CanExecute predicates and the back-button check read the flag without taking the lock.
        /// </summary>
        private readonly object _lockObject;
        private readonly TileButton2 _documentationSearchButton;
        private readonly TileButton2 _generalSearchButton;
        private readonly TileButton2 _trainingSearchButton;
        private readonly TileButton2 _eFinderSearchButton;
        /// <summary>
        /// Thin red bar placed under the active tab; OnGoodLayout sets its resting position and the
        /// tab commands slide it with LayoutHelper.LayoutTo.
        /// </summary>
        private readonly AbsoluteLayout _selectionMarker;

        /// <summary>
        /// The commands are built in the constructor; the CanExecute predicates of the four tab
        /// commands read _busyNavigation and _context.CurrentView.
        /// </summary>
        protected DelegateCommand AdvancedSearchCommand;
        protected DelegateCommand DocumentationFiltersButtonCommand;
        /// <summary>
        /// Stays null until OnBindingContextChanged copies the context's command into it;
        /// DocumentationFiltersButtonCommand executes it between its two press animations.
        /// </summary>
        protected DelegateCommand SendDocumentationFiltersMessage;
        protected DelegateCommand ShowDocumentationSearchCommand;
        protected DelegateCommand ShowGeneralSearchCommand;
        protected DelegateCommand ShowTrainingSearchCommand;
        protected DelegateCommand ShowEFinderSearchCommand;

        protected ExtendedEntry TextBox;
        /// <summary>
        /// Only RaiseResizeRequest toggles this flag; the back button resets it to false directly
        /// without raising a resize.
        /// </summary>
        private bool _advancedSearchExtended;
        private readonly ConnectWeakEventManager _eventManager;
        private readonly CustomConnectPicker _languagePicker;
        private readonly ExtendedLabel _languagePickerTitle;
        private TopBarViewModel _context;
        /// <summary>
        /// True while a tab or advanced command runs and after the back button is pressed; cleared
        /// at the end of each command and again whenever the header becomes visible (see
        /// OnPropertyChanged).
        /// </summary>
        private bool _busyNavigation;
        /// <summary>
        /// Sent to listeners through AdvancedFiltersChanged and passed into the trainings
        /// navigation parameter.
        /// </summary>
        private DocumentLanguage _selectedLanguage;
        private bool _hideGeneralSearch;
        private IAuthenticationManager _authenticationManager;
        /// <summary>
        /// These three are working values for the tab row: OnGoodLayout resets them on every pass
        /// and LayoutShortcutButton consumes them while placing each tab.
        /// </summary>
        private double _spaceForShortcut;
        private double _shortcutsSpace;
        private int _shortcutsCount;

        public SearchHeader()
        {
            // Created before the commands below, because their lambdas lock on it.
            _lockObject = new object();

            ClearAllViews();

            BackgroundColor = Colors.TopBarsBackgroundColor();

            _eventManager = new ConnectWeakEventManager();
            _selectedLanguage = DocumentLanguage.English;

            // The icon is chosen from the state before RaiseResizeRequest flips it: if the section
            // is expanded now it will collapse, so the down icon is shown, and the other way
            // round.
            AdvancedSearchCommand = new DelegateCommand(async () =>
            {
                lock (_lockObject) _busyNavigation = true;

                RaiseControlButtonClicked();

                // Skips the press animation while another ScaleTo is running on the button, so
                // animations on the same view do not stack.
                if (!_advancedButton.AnimationIsRunning("ScaleTo")) await _advancedButton.ScaleTo(0.9, 60, Easing.CubicInOut);

                _advancedButton.Icon = _advancedSearchExtended ? SvgImageProvider.ExpandDownIconRed : SvgImageProvider.ExpandUpIconRed;

                _advancedButton.ForceLayout();

                if (!_advancedButton.AnimationIsRunning("ScaleTo")) await _advancedButton.ScaleTo(1, 60, Easing.CubicInOut);

                // Flips _advancedSearchExtended and starts the resize, so the icon set above
                // already matches the new state.
                RaiseResizeRequest();

                lock (_lockObject) _busyNavigation = false;
            }, () => !_busyNavigation);

            // Has no busy guard and no CanExecute, so it can run while a navigation is in
            // progress; it only animates and forwards to the context's filters command.
            DocumentationFiltersButtonCommand = new DelegateCommand(async () =>
            {
                RaiseControlButtonClicked();

                if (!_documentationFiltersButton.AnimationIsRunning("ScaleTo")) await _documentationFiltersButton.ScaleTo(0.9, 60, Easing.CubicInOut);

                SendDocumentationFiltersMessage.Execute(null);

                if (!_documentationFiltersButton.AnimationIsRunning("ScaleTo")) await _documentationFiltersButton.ScaleTo(1.0, 60, Easing.CubicInOut);
            });

            // Switching to documentation shows the filters and download manager buttons and hides
            // the advanced toggle.
            ShowDocumentationSearchCommand = new DelegateCommand(async () =>
            {
                RaiseControlButtonClicked();

                lock (_lockObject) _busyNavigation = true;

                _documentationFiltersButton.IsVisible = true;
                _documentationDownloadManagerButton.IsVisible = true;
                _advancedButton.IsVisible = false;

                // RaiseResizeRequest toggles the flag, so calling it only when expanded always
                // collapses the section and never expands it.
                if (_advancedSearchExtended)
                {
                    _advancedButton.Icon = SvgImageProvider.ExpandDownIconRed;
                    RaiseResizeRequest();
                }

                ForceLayout();

                if(!_documentationSearchButton.AnimationIsRunning("ScaleTo")) await _documentationSearchButton.ScaleTo(0.9, 60, Easing.CubicInOut);

                // Navigation is awaited before the marker moves, so the marker slides only after
                // the new view has been requested.
                await _context.NavigateTo(NavigationTypeKey.DocumentationSectionSearchResult, TextBox.Text, true, true, false, true);

                // The release animation and the marker slide run together. The marker is inset by
                // 2 * StandardSpace on each side: with the button at X = 100, width 200 and
                // StandardSpace 5, it moves to X = 110 with width 180, keeping its own Y and
                // height, over 250 ms.
                await Task.WhenAll
                (
                    _documentationSearchButton.ScaleTo(1.0, 60, Easing.CubicInOut),
                    LayoutHelper.LayoutTo
                    (
                        _selectionMarker,
                        new Rectangle(_documentationSearchButton.X + (2 * AppConstants.StandardSpace), _selectionMarker.Y, _documentationSearchButton.Width - (4 * AppConstants.StandardSpace), _selectionMarker.Height),
                        250
                    )
                );

                // If an awaited call above throws, this line is skipped and the flag stays true
                // until the header is shown again.
                lock (_lockObject) _busyNavigation = false;
            }, () => !_busyNavigation && _context?.CurrentView != NavigationTypeKey.DocumentationSectionSearchResult);

            // The general tab leaves the advanced section in its current expanded or collapsed
            // state; it only shows the toggle unless the context hides advanced filters.
            ShowGeneralSearchCommand = new DelegateCommand(async () =>
            {
                RaiseControlButtonClicked();

                lock (_lockObject) _busyNavigation = true;

                _documentationFiltersButton.IsVisible = false;
                _documentationDownloadManagerButton.IsVisible = false;
                _advancedButton.IsVisible = !_context.HideAdvancedFilters;

                // Reloads the picker items and resets _selectedLanguage, raising
                // AdvancedFiltersChanged with the reset language.
                RefreshLanguagePicker();

                ForceLayout();

                if (!_generalSearchButton.AnimationIsRunning("ScaleTo")) await _generalSearchButton.ScaleTo(0.9, 60, Easing.CubicInOut);

                await _context.NavigateTo(NavigationTypeKey.FullSearch, TextBox.Text, false, true, false, true);

                await Task.WhenAll
                (
                    _generalSearchButton.ScaleTo(1.0, 60, Easing.CubicInOut),
                    LayoutHelper.LayoutTo
                    (
                        _selectionMarker,
                        new Rectangle(_generalSearchButton.X + (2 * AppConstants.StandardSpace), _selectionMarker.Y, _generalSearchButton.Width - (4 * AppConstants.StandardSpace), _selectionMarker.Height),
                        250
                    )
                );

                lock (_lockObject) _busyNavigation = false;
            }, () => !_busyNavigation && _context?.CurrentView != NavigationTypeKey.FullSearch);

            // Same sequence as the documentation tab, but navigation carries the query together
            // with the selected language.
            ShowTrainingSearchCommand = new DelegateCommand(async () =>
            {
                RaiseControlButtonClicked();

                lock (_lockObject) _busyNavigation = true;

                _documentationFiltersButton.IsVisible = false;
                _documentationDownloadManagerButton.IsVisible = false;
                _advancedButton.IsVisible = false;

                if (_advancedSearchExtended)
                {
                    _advancedButton.Icon = SvgImageProvider.ExpandDownIconRed;
                    RaiseResizeRequest();
                }

                ForceLayout();

                if (!_trainingSearchButton.AnimationIsRunning("ScaleTo")) await _trainingSearchButton.ScaleTo(0.9, 60, Easing.CubicInOut);

                await _context.NavigateTo(NavigationTypeKey.Trainings, new TrainingsNavigationParameter(TextBox.Text, _selectedLanguage), true, true, false, true);

                await Task.WhenAll
                (
                    _trainingSearchButton.ScaleTo(1.0, 60, Easing.CubicInOut),
                    LayoutHelper.LayoutTo
                    (
                    _selectionMarker,
                    new Rectangle(_trainingSearchButton.X + (2 * AppConstants.StandardSpace), _selectionMarker.Y, _trainingSearchButton.Width - (4 * AppConstants.StandardSpace), _selectionMarker.Height),
                        250
                    )
                );

                lock (_lockObject) _busyNavigation = false;
            },() => !_busyNavigation && _context?.CurrentView != NavigationTypeKey.Trainings);

            // Same sequence for EFinder, with the query text as the navigation parameter.
            ShowEFinderSearchCommand = new DelegateCommand(async () =>
            {
                RaiseControlButtonClicked();

                lock (_lockObject) _busyNavigation = true;

                _documentationFiltersButton.IsVisible = false;
                _documentationDownloadManagerButton.IsVisible = false;
                _advancedButton.IsVisible = false;

                if (_advancedSearchExtended)
                {
                    _advancedButton.Icon = SvgImageProvider.ExpandDownIconRed;
                    RaiseResizeRequest();
                }

                ForceLayout();

                if (!_eFinderSearchButton.AnimationIsRunning("ScaleTo")) await _eFinderSearchButton.ScaleTo(0.9, 60, Easing.CubicInOut);

                await _context.NavigateTo(NavigationTypeKey.EFinderSearch, TextBox.Text, true, true, false, true);

                await Task.WhenAll
                (
                    _eFinderSearchButton.ScaleTo(1.0, 60, Easing.CubicInOut),
                    LayoutHelper.LayoutTo
                    (
                        _selectionMarker,
                        new Rectangle(_eFinderSearchButton.X + (2 * AppConstants.StandardSpace), _selectionMarker.Y, _eFinderSearchButton.Width - (4 * AppConstants.StandardSpace), _selectionMarker.Height),
                        250
                    )
                );

                lock (_lockObject) _busyNavigation = false;
            }, () => !_busyNavigation && _context?.CurrentView != NavigationTypeKey.EFinderSearch);

            // Query entry; Draw paints an underline beneath it on every platform except Android.
            TextBox = new ExtendedEntry
            {
                AutomationId = "SearchEntry",
                Placeholder = "FullTextSearch_Title".Localize(),
                TextColor = Colors.BaseTextColor(),
                BackgroundColor = Color.Transparent,
                FontSize = 20,
                HasBorder = false,
                FontAttributes = FontAttributes.Bold
            };

            // Entry edits are re-raised as this header's TextChanged with the header as sender.
            TextBox.TextChanged += TextBox_TextChanged;
            Children.Add(TextBox);

            // Starts with the down icon, matching the collapsed initial value of
            // _advancedSearchExtended.
            _advancedButton = new GoToButton
            {
                Icon = SvgImageProvider.ExpandDownIconRed,
                Ellipsis = EllipsisMode.SingleLineEllipsis,
                BackgroundColor = Color.Transparent,
                Text = "Advanced_Search".Localize(),
                TextColor = Colors.GrayTextColor(),
                FontStyle = FontStyleProvider.FSAllCaps,
                Command = AdvancedSearchCommand,
            };

            Children.Add(_advancedButton);

            _documentationFiltersButton = new GoToButton
            {
                Icon = SvgImageProvider.FilterBlack,
                BackgroundColor = Color.Transparent,
                Text = "DocumentationSection_Filters".Localize(),
                TextColor = Colors.GrayTextColor(),
                FontStyle = FontStyleProvider.FSAllCaps,
                Command = DocumentationFiltersButtonCommand,
                AutomationId = "Button_DocumentationSection_Filters"
            };

            Children.Add(_documentationFiltersButton);

            // Its Command and red dot are set from the context in OnBindingContextChanged.
            _documentationDownloadManagerButton = new DownloadManagerTopBarButton
            {
                BackgroundColor = Color.Transparent,
                Icon = SvgImageProvider.DownloadForTopBarIconSource,
                
            };

            Children.Add(_documentationDownloadManagerButton);

            // The back button runs both the context's GoBackCommand (set later) and
            // OnBackButtonOnClicked.
            _backButton = new IconButton
            {
                AutomationId = "SearchBackBtn",
                Icon = SvgImageProvider.CloseButtonIconSource,
                BackgroundColor = Color.Transparent
            };

            _backButton.Clicked += OnBackButtonOnClicked;

            Children.Add(_backButton);

            // The picker and its title start fully transparent; AnimateDropdowns fades them in
            // when expanded, and the collapsed layout moves them to negative X.
            _languagePicker = new CustomConnectPicker
            {
                Opacity = 0,
                HintText = "FullTextSearch_Select_Language".Localize(),
                FontStyle = FontStyleProvider.FSStandardBold
            };

            // Detached and reattached around programmatic changes in RefreshLanguagePicker.
            _languagePicker.OnSelectedIndexChanged += LanguagePickerOnOnSelectedIndexChanged;

            Children.Add(_languagePicker);

            _languagePickerTitle = new ExtendedLabel
            {
                Opacity = 0,
                Text = "FullTextSearch_Language".Localize(),
                TextColor = Colors.GrayTextColor(),
                FontStyle = FontStyleProvider.FSStandardBold
            };

            Children.Add(_languagePickerTitle);

            _documentationSearchButton = new TileButton2
            {
                BackgroundColor = Color.Transparent,
                Ellipsis = EllipsisMode.SingleLineEllipsis,
                FontStyle = FontStyleProvider.FSSearchHeaderTitles,
                Text = "FullTextSearch_Documentation_Section".Localize(),
                TextColor = Colors.GrayTextColor(),
                Kind = TileButton2.TileButtonStyle.SimpleHover,
                Command = ShowDocumentationSearchCommand,
                AutomationId = "FullTextSearch_Documents"
            };

            Children.Add(_documentationSearchButton);

            _generalSearchButton = new TileButton2
            {
                BackgroundColor = Color.Transparent,
                Ellipsis = EllipsisMode.SingleLineEllipsis,
                FontStyle = FontStyleProvider.FSSearchHeaderTitles,
                Text = "FullTextSearch_General_Search".Localize(),
                TextColor = Colors.GrayTextColor(),
                Kind = TileButton2.TileButtonStyle.SimpleHover,
                Command = ShowGeneralSearchCommand,
                AutomationId = "FullTextSearch_All"
            };

            Children.Add(_generalSearchButton);

            _trainingSearchButton = new TileButton2
            {
                BackgroundColor = Color.Transparent,
                Ellipsis = EllipsisMode.SingleLineEllipsis,
                FontStyle = FontStyleProvider.FSSearchHeaderTitles,
                Text = "Trainings_Title".Localize(),
                TextColor = Colors.GrayTextColor(),
                Kind = TileButton2.TileButtonStyle.SimpleHover,
                Command = ShowTrainingSearchCommand,
            };

            Children.Add(_trainingSearchButton);

            _eFinderSearchButton = new TileButton2
            {
                BackgroundColor = Color.Transparent,
                Ellipsis = EllipsisMode.SingleLineEllipsis,
                FontStyle = FontStyleProvider.FSSearchHeaderTitles,
                Text = "EFinder_Title".Localize(),
                TextColor = Colors.GrayTextColor(),
                Kind = TileButton2.TileButtonStyle.SimpleHover,
                Command = ShowEFinderSearchCommand,
                IsVisible = true,
            };

            Children.Add(_eFinderSearchButton);

            // Its height request is StandardSpace, but OnGoodLayout lays it out with height
            // AppConstants.MinimumWidth, and the tab commands keep whatever height it currently
            // has.
            _selectionMarker = new AbsoluteLayout
            {
                BackgroundColor = Colors.Red,
                HeightRequest = AppConstants.StandardSpace,
            };

            Children.Add(_selectionMarker);

            // Redraws the download manager button on each connectivity change message.
            MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.ConnectivityChanged.ToString(), messenger =>
            {
                _documentationDownloadManagerButton.Invalidate();
            });
        }

        protected override bool IsDrawable => true;

        /// <summary>
        /// With a context present, an index below 0 makes the handler select the localized "All"
        /// item (IndexOf returns -1 if that item is absent). It then maps the selected text to a
        /// DocumentLanguage through the context and raises AdvancedFiltersChanged.
        /// </summary>
        private void LanguagePickerOnOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            RaiseControlButtonClicked();

            if (sender is SimplePicker simplePicker && _context != null)
            {
                if (simplePicker.SelectedIndex < 0)
                    simplePicker.SelectedIndex = simplePicker.ItemsSource.IndexOf("Search_Condition_All".Localize());

                _selectedLanguage = _context.GetLanguage(simplePicker.SelectedItem as string);
                
                _eventManager.InvokeHandlers(nameof(AdvancedFiltersChanged), this, new AdvancedFilters { Language = _selectedLanguage });
            }
        }

        /// <summary>
        /// A press is ignored while busy. Otherwise the flag is set and remains set after this
        /// handler returns; OnPropertyChanged clears it when the header is shown again.
        /// </summary>
        private void OnBackButtonOnClicked(object sender, EventArgs args)
        {
            if (_busyNavigation) return;

            lock(_lockObject) _busyNavigation = true;

            // Collapses the state without raising OnResize; the next layout pass goes through the
            // collapsed branch and moves the picker off-screen.
            _advancedSearchExtended = false;
            _languagePicker.IsEnabled = false;
            _advancedButton.Icon = SvgImageProvider.ExpandDownIconRed;
            _documentationFiltersButton.Icon = SvgImageProvider.FilterBlack;

            GoBackEvent?.Invoke(sender, args);
        }

        /// <summary>
        /// Triggers when advanced filters are changed
        /// </summary>
        public event EventHandler<AdvancedFilters> AdvancedFiltersChanged
        {
            // Handlers are held weakly by _eventManager; removal passes the handler's target and
            // this event's name.
            add => _eventManager.WeakSubscribe<AdvancedFilters>(value);
            remove => _eventManager.Unsubscribe(value.Target, nameof(AdvancedFiltersChanged));
        }

        public event EventHandler ControlButtonClicked
        {
            add => _eventManager.WeakSubscribe(value);
            remove => _eventManager.Unsubscribe(value.Target, nameof(ControlButtonClicked));
        }

        /// <summary>
        /// Raised at the start of every button action and picker selection in this control.
        /// </summary>
        private void RaiseControlButtonClicked()
        {
            _eventManager.InvokeHandlers(nameof(ControlButtonClicked), this, EventArgs.Empty);
        }

        /// <summary>
        /// The flag is flipped first so that the InvalidateMeasure call below, and the measure it
        /// triggers, see the new state. The picker is enabled only while expanded. Listeners to
        /// OnResize receive a 125 ms request whose task runs AnimateDropdowns.
        /// </summary>
        private void RaiseResizeRequest()
        {
            _advancedSearchExtended = !_advancedSearchExtended;

            _languagePicker.IsEnabled = _advancedSearchExtended;

            var animationLength = 125u;

            var resizeRequest = new ResizeRequest
            {
                AnimationLength = animationLength,
                CreateResizeTaskFunc = async () => await AnimateDropdowns(animationLength)
            };

            InvalidateMeasure();

            _eventManager.InvokeHandlers(nameof(OnResize), this, resizeRequest);
        }

        /// <summary>
        /// Expanding fades the title and picker to full opacity in parallel; collapsing hides both
        /// at once without a fade.
        /// </summary>
        private async Task AnimateDropdowns(uint animationLength)
        {
            if (_advancedSearchExtended)
                await Task.WhenAll
                (
                    _languagePicker.FadeTo(1, animationLength),
                    _languagePickerTitle.FadeTo(1, animationLength)
                );
            else
            {
                _languagePicker.Opacity = 0;
                _languagePickerTitle.Opacity = 0;
            }
        }

        public event EventHandler GoBackEvent;

        /// <summary>
        /// The focus call is posted to the main thread; it runs only when the entry is empty,
        /// except on UWP, where it always runs.
        /// </summary>
        public void FocusTextBox()
        {
            if (string.IsNullOrEmpty(TextBox.Text) || Device.RuntimePlatform == Device.UWP)
                Device.BeginInvokeOnMainThread(() => TextBox.Focus());
        }

        /// <summary>
        /// Hides the inherited IsVisible, so this logic runs only when the property is set through
        /// a SearchHeader reference. Setting it to true reads _context, which must already be
        /// bound.
        /// </summary>
        public new bool IsVisible
        {
            get => base.IsVisible;
            set
            {
                base.IsVisible = value;

                if (value)
                {
                    _documentationFiltersButton.IsVisible = _context.IsInDocumentationSection;
                    _documentationDownloadManagerButton.IsVisible = _context.IsInDocumentationSection;
                    // The advanced toggle appears only on the full search view and only when the
                    // context does not hide advanced filters.
                    _advancedButton.IsVisible = _context.CurrentView == NavigationTypeKey.FullSearch && !_context.HideAdvancedFilters;
                }
                else
                {
                    _documentationFiltersButton.IsVisible = false;
                    _documentationDownloadManagerButton.IsVisible = false;
                    _advancedButton.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Triggers when text is changed
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Paints a 2-unit line along the entry's bottom edge, converting layout coordinates to
        /// surface units through ScaleDimension; Android gets no underline.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                e.Surface.Canvas.DrawLine(new SKPoint(ScaleDimension(TextBox.X), ScaleDimension(TextBox.Bounds.Bottom)),
                    new SKPoint(ScaleDimension(TextBox.Bounds.Right), ScaleDimension(TextBox.Bounds.Bottom)),
                    SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor(), SKPaintStyle.Stroke, ScaleDimension(2.0)));
            }
        }

        /// <summary>
        /// A BindingContext that is not a TopBarViewModel leaves _context null, and nothing below
        /// is wired.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            _context = BindingContext as TopBarViewModel;

            if (_context == null)
                return;

            _backButton.Command = _context.GoBackCommand;
            _documentationDownloadManagerButton.Command = _context.ShowDocumentSectionCommand;
            SendDocumentationFiltersMessage = _context.SendDocumentationFiltersMessageCommand;

            _authenticationManager = _context.AuthenticationManager;

            // Needs _context, which is why it runs only after the null check.
            RefreshLanguagePicker();

            _context.LanguagesChanged += OnLanguagesChanged;
            _context.BeforeNavigationChanged += ContextOnBeforeNavigationChanged;
            // The red dot is read once, when the binding context is set.
            _documentationDownloadManagerButton.IsRedDotVisible = _context.ShowRedDotOnDocumentManagerShortCut;
            _context.DocumentationSectionIsAnyFilterSelected += ContextOnDocumentationSectionIsAnyFilterSelected;
        }

        /// <summary>
        /// The event may arrive off the UI thread, so the icon change is posted to the main thread.
        /// The icon is red while any documentation filter is selected and black otherwise.
        /// </summary>
        private void ContextOnDocumentationSectionIsAnyFilterSelected(object sender, bool isSelected)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _documentationFiltersButton.Icon = isSelected ? SvgImageProvider.FilterRed : SvgImageProvider.FilterBlack;
                _documentationFiltersButton.Invalidate();
                _documentationFiltersButton.ForceLayout();
            });
        }

        /// <summary>
        /// Runs before each navigation: the entry loses focus and tab visibility is refreshed for
        /// the next layout pass.
        /// </summary>
        private void ContextOnBeforeNavigationChanged(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(() => { TextBox.Unfocus(); });

            // Tab visibility is refreshed before each navigation. The training tab here depends on
            // internal-user login, while layout checks general login and this visibility.
            _eFinderSearchButton.IsVisible = _context.IsEFinderButtonVisible;
            _trainingSearchButton.IsVisible = _authenticationManager?.IsInternalUserLoggedIn ?? false;
        }

        private void OnLanguagesChanged(object o, EventArgs eventArgs)
        {
            RefreshLanguagePicker();
        }

        /// <summary>
        /// The handler is detached so that setting ItemsSource and SelectedIndex does not run the
        /// picker handler. The default language is selected by FindIndex (-1 when absent).
        /// _selectedLanguage is then reset from the app-wide Chinese setting rather than from the
        /// picker.
        /// </summary>
        public void RefreshLanguagePicker()
        {
            var languages = _context.AvailableLanguages.ToList();

            _languagePicker.OnSelectedIndexChanged -= LanguagePickerOnOnSelectedIndexChanged;
            _languagePicker.ItemsSource = languages;
            _languagePicker.SelectedIndex = languages.FindIndex(language => language == _context.DefaultLanguage);

            _selectedLanguage = AppConstants.InChineseLanguage ? DocumentLanguage.Chinese : DocumentLanguage.English;

            // Listeners receive the reset language even when the picker shows a different default.
            _eventManager?.InvokeHandlers(nameof(AdvancedFiltersChanged), this, new AdvancedFilters { Language = _selectedLanguage });

            _languagePicker.OnSelectedIndexChanged += LanguagePickerOnOnSelectedIndexChanged;

            // Cached for OnGoodLayout, which reads the flag rather than the context.
            _hideGeneralSearch = _context.HideGeneralSearch;
        }

        /// <summary>
        /// Works down the control, advancing positionY: the back button and entry row, the tab row
        /// with its marker, the optional language block, then the right-aligned button, whose
        /// bottom edge is placed relative to the final positionY.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double positionY = 0;

            // The entry is centered vertically in the first row: with ButtonSize 48 and a measured
            // height of 30 it sits at y = 9, to the right of the back button.
            double textBoxHeight = TextBox.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;

            TextBox.Layout(GetBounds(AppConstants.StandardSpace + AppConstants.ButtonSize, (AppConstants.ButtonSize - textBoxHeight) / 2, width - (4 * AppConstants.StandardSpace) - textBoxHeight, textBoxHeight));

            _backButton.Layout(GetBounds(0, positionY, AppConstants.ButtonSize, AppConstants.ButtonSize));

            positionY += AppConstants.ButtonSize + AppConstants.StandardSpace;

            double shortcutsX = SafeArea.Left;

            // The documentation tab always counts, so the count is 1 to 4, and each condition
            // below matches the visibility argument later passed to LayoutShortcutButton.
            _shortcutsCount = 1;

            if (!_hideGeneralSearch)
                _shortcutsCount++;
            if (_authenticationManager.IsUserLoggedIn && _trainingSearchButton.IsVisible)
                _shortcutsCount++;
            if (_eFinderSearchButton.IsVisible)
                _shortcutsCount++;
            
            var adjustedSize = _shortcutsCount > 2 && AppConstants.IsSmallScreen;
            _shortcutsSpace = adjustedSize ? width - SafeArea.HorizontalMargins : (width - SafeArea.HorizontalMargins) * 0.75;

            // An even share to start with: width 800, no margins, 3 tabs, normal screen gives 600
            // / 3 = 200 each.
            _spaceForShortcut = _shortcutsSpace / _shortcutsCount;

            // Tabs are placed left to right in a fixed order; each call returns the width used,
            // and a hidden tab returns 0 so the next tab starts at the same X.
            shortcutsX += LayoutShortcutButton(_generalSearchButton, !_hideGeneralSearch, shortcutsX, positionY);

            shortcutsX += LayoutShortcutButton(_documentationSearchButton, true, shortcutsX, positionY);

            shortcutsX += LayoutShortcutButton(_trainingSearchButton, _authenticationManager.IsUserLoggedIn && _trainingSearchButton.IsVisible, shortcutsX, positionY);

            LayoutShortcutButton(_eFinderSearchButton, _eFinderSearchButton.IsVisible, shortcutsX, positionY);

            // By default the marker rests under the general tab, 1.5 * StandardSpace above the
            // bottom of the tab, with the same 2 * StandardSpace inset used by the commands.
            Rectangle layoutTo = new Rectangle(_generalSearchButton.X + 2 * AppConstants.StandardSpace, _generalSearchButton.Bounds.Bottom - AppConstants.StandardSpace * 1.5, _generalSearchButton.Width - (4 * AppConstants.StandardSpace), AppConstants.MinimumWidth);

            if (_context.IsInDocumentationSection)
            {
                layoutTo = new Rectangle(_documentationSearchButton.X + (2 * AppConstants.StandardSpace), _documentationSearchButton.Bounds.Bottom - AppConstants.StandardSpace * 1.5, _documentationSearchButton.Width - (4 * AppConstants.StandardSpace), AppConstants.MinimumWidth);
            }
            else if(_context.IsInTrainingsSection)
            {
                layoutTo = new Rectangle(_trainingSearchButton.X + (2 * AppConstants.StandardSpace), _trainingSearchButton.Bounds.Bottom - AppConstants.StandardSpace * 1.5, _trainingSearchButton.Width - (4 * AppConstants.StandardSpace), AppConstants.MinimumWidth);
            }
            else if (_context.IsInEFinderSearchSection)
            {
                layoutTo = new Rectangle(_eFinderSearchButton.X + (2 * AppConstants.StandardSpace), _eFinderSearchButton.Bounds.Bottom - AppConstants.StandardSpace * 1.5, _eFinderSearchButton.Width - (4 * AppConstants.StandardSpace), AppConstants.MinimumWidth);
            }

            _selectionMarker.Layout(layoutTo);

            positionY += AppConstants.PushButtonHeight;

            if (_advancedSearchExtended)
            {
                // Expanded: the title goes above the picker, and both are aligned with the
                // picker's left edge.
                var size = _languagePickerTitle.MeasureText(width, double.PositiveInfinity);

                _languagePicker.Measure(width, double.PositiveInfinity);

                var pickerSize = _languagePicker.SizeRequest;
                // The picker is at least 3.5 * ButtonSize wide, even if it measures narrower.
                pickerSize.Width = (pickerSize.Width > (AppConstants.ButtonSize * 3.5)) ? pickerSize.Width : (AppConstants.ButtonSize * 3.5);
                var pickerBounds = GetBounds(SafeArea.Left + (2 * AppConstants.StandardSpace), positionY + (1.5 * AppConstants.StandardSpace) + size.Height, pickerSize.Width, pickerSize.Height);

                // On measure-only passes the children are not moved, but positionY still grows so
                // the returned height matches.
                if (shouldLayout)
                {
                    _languagePickerTitle.Layout(new Rectangle(pickerBounds.X, positionY + AppConstants.StandardSpace, pickerBounds.Width, size.Height + 5));
                    _languagePicker.Layout(pickerBounds);
                }

                // Adds the title height, the picker height and 2.5 * StandardSpace of gaps,
                // matching the offsets used above.
                positionY += (2.5 * AppConstants.StandardSpace) + pickerBounds.Height + size.Height;
            }
            else
            {
                // Collapsed: both are made transparent and parked at negative X so they are out of
                // view.
                _languagePickerTitle.Opacity = 0;
                _languagePicker.Opacity = 0;
                if(shouldLayout)
                {
                    _languagePickerTitle.Layout(new Rectangle(-AppConstants.ButtonSize, positionY + AppConstants.StandardSpace, 0, 0));
                    _languagePicker.Layout(new Rectangle(-_languagePicker.Width, positionY + AppConstants.StandardSpace, _languagePicker.Width, _languagePicker.Height + 5));
                }
            }

            // The extra row is skipped while expanded, because the language block already gives
            // the right-aligned button its own line.
            if (adjustedSize && !_advancedSearchExtended) positionY += AppConstants.PushButtonHeight;

            // The toggle is right-aligned, with its bottom 1.5 * StandardSpace above the current
            // positionY. Its width budget is the full width when expanded or on the extra row, and
            // a quarter otherwise.
            if (_advancedButton.IsVisible)
            {
                var size = _advancedButton.GoodMeasure(width / (_advancedSearchExtended || adjustedSize ? 1 : 4), double.PositiveInfinity);
                _advancedButton.Layout(GetBounds(width - SafeArea.Right - AppConstants.StandardSpace - size.Width, positionY - size.Height - (1.5 * AppConstants.StandardSpace), size.Width, size.Height));
            }
            else if (_context.IsInDocumentationSection)
            {
                var size = _documentationFiltersButton.GoodMeasure(width / (adjustedSize ? 1 : 4), double.PositiveInfinity);
                _documentationFiltersButton.Layout(GetBounds(width - SafeArea.Right - AppConstants.StandardSpace - size.Width, positionY - size.Height - 1.5 * AppConstants.StandardSpace, size.Width, size.Height));
                var downloadManagerSize = _documentationDownloadManagerButton.Measure(width / (adjustedSize ? 1 : 4) - size.Width, size.Height, SafeArea).Request;
                _documentationDownloadManagerButton.Layout(GetBounds(width - SafeArea.Right - AppConstants.StandardSpace - size.Width - downloadManagerSize.Width, positionY - downloadManagerSize.Height - 1.5 * AppConstants.StandardSpace, downloadManagerSize.Width, downloadManagerSize.Height), SafeArea);
            }

            // The height is truncated to a whole number, for example 152.7 becomes 152.
            return new Size(width, Math.Truncate(positionY));
        }

        /// <summary>
        /// A visible tab is measured up to the current share and padded by 4; a hidden tab is laid
        /// out with zero size at shortcutsX. After each visible tab, the unused space is shared
        /// among the remaining tabs: 600 space, 3 tabs, share 200, first width 124 gives 476 / 2 =
        /// 238 for the rest.
        /// </summary>
        private double LayoutShortcutButton(EmptyTileButton shortcutButton, bool isVisible, double shortcutsX, double positionY)
        {
            var size = isVisible ? shortcutButton.GoodMeasure(_spaceForShortcut, AppConstants.PushButtonHeight, MeasureConstraint.WidthUpTo) : Size.Zero;
            if (isVisible)
                size.Width += 4;
            shortcutButton.Layout(GetBounds(shortcutsX, positionY, size.Width, AppConstants.PushButtonHeight));
            if (isVisible)
            {
                _shortcutsSpace -= size.Width;
                _shortcutsCount--;
                // After the last visible tab the count is 0, and this double division gives
                // infinity or NaN rather than throwing; no later visible tab reads it.
                if (size.Width < _spaceForShortcut)
                    _spaceForShortcut = _shortcutsSpace / _shortcutsCount;
            }
            return size.Width;
        }

        /// <summary>
        /// Setting Text fires the entry's TextChanged when the value differs, which re-raises this
        /// header's TextChanged.
        /// </summary>
        public void SetText(string val)
        {
            TextBox.Text = val;
        }

        /// <summary>
        /// OnResize is held weakly, like the other custom events; RaiseResizeRequest raises it
        /// under this name.
        /// </summary>
        public event EventHandler<ResizeRequest> OnResize
        {
            add => _eventManager.WeakSubscribe<ResizeRequest>(value);
            remove => _eventManager.Unsubscribe(value.Target, nameof(OnResize));
        }

        /// <summary>
        /// Detaches the handlers attached to the current context, the picker, the entry and the
        /// back button.
        /// </summary>
        public void Cleanup()
        {
            if (_context != null)
            {
                _context.LanguagesChanged -= OnLanguagesChanged;
                _context.BeforeNavigationChanged -= ContextOnBeforeNavigationChanged;
                _context.DocumentationSectionIsAnyFilterSelected -= ContextOnDocumentationSectionIsAnyFilterSelected;
            }

            _languagePicker.OnSelectedIndexChanged -= LanguagePickerOnOnSelectedIndexChanged;

            TextBox.TextChanged -= TextBox_TextChanged;

            _backButton.Clicked -= OnBackButtonOnClicked;
        }

        /// <summary>
        /// Re-raises TextChanged with an empty old value and the current text, so listeners see the
        /// query as if newly typed, then redraws the advanced toggle.
        /// </summary>
        public void Refresh()
        {
            TextChanged?.Invoke(this, new TextChangedEventArgs(string.Empty, TextBox.Text));
            _advancedButton.Invalidate();
        }

        /// <summary>
        /// Reacts only to IsVisible. Becoming visible clears _busyNavigation, including a flag left
        /// set by the back button. Being hidden on the full search view posts a focus followed by
        /// an unfocus of the entry.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName != nameof(IsVisible)) return;

            if (IsVisible)
            {
                _busyNavigation = false;

                Device.BeginInvokeOnMainThread(() =>
                {
                    _documentationDownloadManagerButton.Invalidate();
                });
            }
            else if (_context?.CurrentView == NavigationTypeKey.FullSearch)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    TextBox.Focus();
                    TextBox.Unfocus();
                });
            }
        }
    }
}
