/*
 * Lays out the settings screen as section views plus two checkboxes: two columns with a drawn
 * divider on wide screens, or one stacked column on small screens. The constructor creates and
 * adds each child. OnBindingContextChanged then copies login and update state from a
 * SettingsViewModel into visibility and checkbox selection, and subscribes to the model's
 * login-status event, which refreshes all views through the navigator. Checkbox changes are
 * written back to the view model, and the automatic-update box decides whether the documents box
 * is enabled. Repeated presses on the update section's command reveal a debug section and raise
 * ContentSizeChanged so the host can lay the page out again.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Settings.Sections;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Resolver = DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;

namespace VelbeVik.SubViews.Settings {
    public class SettingsGrid: TileButtonBase2 {

        /// <summary>
        /// Starts disabled; it is enabled only while automatic content update is selected.
        /// </summary>
        private readonly CheckBox _automaticDocumentsUpdateCheckBox;
        private readonly CheckBox _automaticUpdateCheckBox;
        /// <summary>
        /// Holds the ContentSizeChanged subscribers under the event's name; OpenDebugAction invokes
        /// them through it.
        /// </summary>
        private readonly ConnectWeakEventManager _eventManager;
        private readonly ImageQualitySection _imageQualitySection;
        private readonly LanguageAndCountrySection _languageAndCountrySection;
        private readonly LoginSection _loginSection;
        private readonly LogoutSection _logoutSection;
        private readonly RemoveProfileSettingsSection _removeProfileSection;
        private readonly SelectCdnSection _selectCdnSection;
        private readonly SelectServerSection _selectServerSection;
        private readonly UpdateSection _updateSection;

        /// <summary>
        /// Counts presses of the update section's command until the debug section exists; it stops
        /// changing after that.
        /// </summary>
        private int _debugClicks;
        /// <summary>
        /// Stays null until the eleventh press; layout checks it and then measures and places the
        /// section.
        /// </summary>
        private DebugSection _debugSection;

        /// <summary>
        /// Subscribers are registered through _eventManager keyed by the event name, and removal
        /// passes only the handler's Target, not the delegate itself.
        /// </summary>
        public event EventHandler ContentSizeChanged {
            add { _eventManager.WeakSubscribe(value, nameof(ContentSizeChanged)); }
            remove { _eventManager.Unsubscribe(value.Target, nameof(ContentSizeChanged)); }
        }

        public SettingsGrid() {
            _eventManager = new ConnectWeakEventManager();

            _languageAndCountrySection = new LanguageAndCountrySection();
            Children.Add(_languageAndCountrySection);

            _loginSection = new LoginSection();
            Children.Add(_loginSection);

            _imageQualitySection = new ImageQualitySection();
            Children.Add(_imageQualitySection);

            _selectCdnSection = new SelectCdnSection();
            Children.Add(_selectCdnSection);

            _selectServerSection = new SelectServerSection();
            Children.Add(_selectServerSection);

            _logoutSection = new LogoutSection();
            Children.Add(_logoutSection);

            _removeProfileSection = new RemoveProfileSettingsSection();
            Children.Add(_removeProfileSection);

            // The update section's command is what drives the hidden debug reveal in
            // OpenDebugAction.
            _updateSection = new UpdateSection {
                OpenDebugCommand = new DelegateCommand(OpenDebugAction)
            };
            Children.Add(_updateSection);

            _automaticUpdateCheckBox = new CheckBox {
                Text = "Enable_Automatic_Content_Update".Localize()
            };
            _automaticUpdateCheckBox.SelectionChanged += AutomaticUpdateCheckBoxOnSelectionChanged;
            Children.Add(_automaticUpdateCheckBox);

            _automaticDocumentsUpdateCheckBox = new CheckBox {
                Text = "Enable_Automatic_Documents_Update".Localize(),
                IsEnabled = false
            };
            _automaticDocumentsUpdateCheckBox.SelectionChanged += AutomaticDocumentsUpdateCheckBoxOnSelectionChanged;
            Children.Add(_automaticDocumentsUpdateCheckBox);
        }

        /// <summary>
        /// Returns true; the Draw override below paints the column separator on wide screens.
        /// </summary>
        protected override bool IsDrawable => true;

        /// <summary>
        /// Writes only when a SettingsViewModel is bound; with any other context the change stays
        /// local to the checkbox.
        /// </summary>
        private void AutomaticDocumentsUpdateCheckBoxOnSelectionChanged(object sender, bool e) {
            if (BindingContext is SettingsViewModel vm) vm.AutomaticDocumentsUpdateIsSelected = e;
        }

        /// <summary>
        /// Keeps the documents box tied to this one: unchecking disables it and clears its
        /// selection, and checking enables it. Nothing happens without a SettingsViewModel context.
        /// </summary>
        private void AutomaticUpdateCheckBoxOnSelectionChanged(object sender, bool e) {
            if (BindingContext is SettingsViewModel vm) {
                vm.AutomaticUpdateIsSelected = e;
                _automaticDocumentsUpdateCheckBox.IsEnabled = e;
                if (!e)
                    _automaticDocumentsUpdateCheckBox.Selected = false;
            }
        }

        private void OpenDebugAction() {
            // Once the debug section exists, further presses do nothing.
            if (_debugSection != null) return;

            _debugClicks++;
            // Presses 1 to 5 are silent.
            if (_debugClicks <= 5) return;

            // From press 6 the title shows a countdown of 11 minus the press count: press 6 shows
            // (5), press 10 shows (1), press 11 shows (0).
            Device.BeginInvokeOnMainThread(() => { _updateSection.SectionTitle = $"Settings_LastUpdate_Title".Localize() + $" ({11 - _debugClicks})"; });

            // On press 11 the count passes 10 and the section is created.
            if (_debugClicks <= 10) return;

            _debugSection = new DebugSection();
            Children.Add(_debugSection);
            // Tells subscribers the content grew, because the new section adds height the host
            // must lay out.
            _eventManager.InvokeHandlers(nameof(ContentSizeChanged), this);
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // Only a SettingsViewModel context is applied; other contexts leave the current
            // visibility and selection as they are.
            if (!(BindingContext is SettingsViewModel ctx)) return;
            // Login and logout sections are always opposite, and the remove-profile section
            // follows logged-in state.
            _loginSection.IsVisible = !ctx.UserLoggedIn;
            _logoutSection.IsVisible = !_loginSection.IsVisible;
            _removeProfileSection.IsVisible = ctx.UserLoggedIn;

            _automaticUpdateCheckBox.Selected = ctx.AutomaticUpdateIsSelected;
            // The documents box is only turned on here. When the setting is off, its enabled state
            // stays as construction or the checkbox handler left it.
            if (ctx.AutomaticUpdateIsSelected) _automaticDocumentsUpdateCheckBox.IsEnabled = true;
            _automaticDocumentsUpdateCheckBox.Selected = ctx.AutomaticDocumentsUpdateIsSelected;

            // When login status changes, Context_UserLoginStatusChanged rebuilds all views rather
            // than updating this grid in place.
            ctx.UserLoginStatusChanged += Context_UserLoginStatusChanged;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint) {
            // Works in the width inside the safe area; the margins are added back to the returned
            // width.
            width -= SafeArea.HorizontalMargins;

            var margin = AppConstants.ContentMargin;

            var columns = AppConstants.IsSmallScreen ? 1 : 2;
            var spacing = AppConstants.IsSmallScreen ? 0 : margin;

            // Column width is what remains after the outer margins and inter-column spacing, split
            // evenly. For example, width 800 and margin 16 on a wide screen give floor(800 - 16 -
            // 32) / 2 = 376; on a small screen, 800 - 32 = 768.
            var requestedWidth = Math.Floor(width - (columns - 1) * spacing - margin * 2) / columns;

            var halfSpacing = margin / 2;

            // Every child is measured at the column width with unbounded height, so each section
            // reports its natural height.
            var languageAndCountryDesired = _languageAndCountrySection.Measure(requestedWidth, double.PositiveInfinity).Request;
            var loginDesired = _loginSection.Measure(requestedWidth, double.PositiveInfinity).Request;
            var removeProfileDesired = _removeProfileSection.Measure(requestedWidth, double.PositiveInfinity).Request;
            var updateDesired = _updateSection.Measure(requestedWidth, double.PositiveInfinity).Request;
            var selectCdnDesired = _selectCdnSection.Measure(requestedWidth, double.PositiveInfinity).Request;
            var selectServerDesired = _selectServerSection.Measure(requestedWidth, double.PositiveInfinity).Request;
            var logoutDesired = _logoutSection.Measure(requestedWidth, double.PositiveInfinity).Request;
            var imageQualityDesired = _imageQualitySection.Measure(requestedWidth, double.PositiveInfinity).Request;
            var automaticUpdateDesired = _automaticUpdateCheckBox.Measure(requestedWidth, double.PositiveInfinity).Request;
            var automaticDocumentsUpdateDesired = _automaticDocumentsUpdateCheckBox.Measure(requestedWidth, double.PositiveInfinity).Request;
            double y;
            if (columns == 2) {
                // The columns are stacked independently; each cursor advances by the height of
                // every block placed in that column.
                var leftY = margin;
                var rightY = margin;
                _languageAndCountrySection.Layout(GetBounds(margin + SafeArea.Left, leftY, languageAndCountryDesired.Width, languageAndCountryDesired.Height));
                leftY += languageAndCountryDesired.Height + halfSpacing;

                _updateSection.Layout(GetBounds(margin + SafeArea.Left, leftY, updateDesired.Width, updateDesired.Height));
                leftY += updateDesired.Height;
                _automaticUpdateCheckBox.Layout(GetBounds(margin + SafeArea.Left, leftY, automaticUpdateDesired.Width, automaticUpdateDesired.Height));
                leftY += automaticUpdateDesired.Height + halfSpacing;

                _automaticDocumentsUpdateCheckBox.Layout(GetBounds(margin + SafeArea.Left, leftY, automaticDocumentsUpdateDesired.Width, automaticDocumentsUpdateDesired.Height));
                leftY += automaticDocumentsUpdateDesired.Height + halfSpacing;

                _selectCdnSection.Layout(GetBounds(margin + SafeArea.Left, leftY, selectCdnDesired.Width, selectCdnDesired.Height));
                leftY += selectCdnDesired.Height + halfSpacing;

                _selectServerSection.Layout(GetBounds(margin + SafeArea.Left, leftY, selectServerDesired.Width, selectServerDesired.Height));
                leftY += selectServerDesired.Height;

                if (_loginSection.IsVisible) {
                    // The right column starts at (width + spacing) / 2. With width 800 and spacing
                    // 16 that is 408, leaving a 16-unit gap after the left column ends at 16 + 376
                    // = 392.
                    _loginSection.Layout(GetBounds((width + spacing) / 2 + SafeArea.Left, rightY, loginDesired.Width, loginDesired.Height));
                    rightY += loginDesired.Height + halfSpacing;
                }

                if (_removeProfileSection.IsVisible) {
                    _removeProfileSection.Layout(GetBounds((width + spacing) / 2 + SafeArea.Left, rightY, removeProfileDesired.Width, removeProfileDesired.Height));
                    rightY += loginDesired.Height + halfSpacing;
                }

                _imageQualitySection.Layout(GetBounds((width + spacing) / 2 + SafeArea.Left, rightY, imageQualityDesired.Width, imageQualityDesired.Height));
                rightY += imageQualityDesired.Height;

                if (_logoutSection.IsVisible) {
                    _logoutSection.Layout(GetBounds((width + spacing) / 2 + SafeArea.Left, rightY, logoutDesired.Width, logoutDesired.Height));
                    rightY += logoutDesired.Height + halfSpacing;
                }

                if (_removeProfileSection.IsVisible) {
                    _removeProfileSection.Layout(GetBounds((width + spacing) / 2 + SafeArea.Left, rightY, logoutDesired.Width, removeProfileDesired.Height));
                    rightY += removeProfileDesired.Height + halfSpacing;
                }

                // The debug section is measured only once it exists, and it goes below the right
                // column's other blocks with extra half spacing.
                if (_debugSection != null) {
                    rightY += halfSpacing;
                    var debugDesired = _debugSection.Measure(requestedWidth, double.PositiveInfinity).Request;
                    _debugSection.Layout(GetBounds((width + spacing) / 2 + SafeArea.Left, rightY, debugDesired.Width, debugDesired.Height));
                    rightY += debugDesired.Height;
                }

                // Height is the taller column plus a bottom margin, so neither column is clipped.
                y = Math.Max(leftY, rightY);
                y += margin;

                return new Size(width + SafeArea.HorizontalMargins, y);
            }

            // The single-column order differs from the two-column one: login first, then language,
            // update and checkboxes, the account sections, CDN, server, image quality, and debug
            // last.
            y = margin;
            if (_loginSection.IsVisible) {
                _loginSection.Layout(GetBounds(margin + SafeArea.Left, y, loginDesired.Width, loginDesired.Height));
                y += loginDesired.Height + halfSpacing;
            }

            _languageAndCountrySection.Layout(GetBounds(margin + SafeArea.Left, y, languageAndCountryDesired.Width, languageAndCountryDesired.Height));
            y += languageAndCountryDesired.Height + halfSpacing;

            _updateSection.Layout(GetBounds(margin + SafeArea.Left, y, updateDesired.Width, updateDesired.Height));
            y += updateDesired.Height;
            _automaticUpdateCheckBox.Layout(GetBounds(margin + SafeArea.Left, y, automaticUpdateDesired.Width, automaticUpdateDesired.Height));
            y += automaticUpdateDesired.Height + halfSpacing;

            _automaticDocumentsUpdateCheckBox.Layout(GetBounds(margin + SafeArea.Left, y, automaticDocumentsUpdateDesired.Width, automaticDocumentsUpdateDesired.Height));
            // A gap of three standard spaces follows the checkboxes instead of the half margin
            // used elsewhere.
            y += automaticDocumentsUpdateDesired.Height + 3 * AppConstants.StandardSpace;

            if (_logoutSection.IsVisible) {
                _logoutSection.Layout(GetBounds(margin + SafeArea.Left, y, logoutDesired.Width, logoutDesired.Height));
                y += logoutDesired.Height + halfSpacing;
            }

            if (_removeProfileSection.IsVisible) {
                _removeProfileSection.Layout(GetBounds(margin + SafeArea.Left, y, logoutDesired.Width, removeProfileDesired.Height));
                y += removeProfileDesired.Height + halfSpacing;
            }

            _selectCdnSection.Layout(GetBounds(margin + SafeArea.Left, y, selectCdnDesired.Width, selectCdnDesired.Height));
            y += selectCdnDesired.Height;

            _selectServerSection.Layout(GetBounds(margin + SafeArea.Left, y, selectServerDesired.Width, selectServerDesired.Height));
            y += selectServerDesired.Height;

            _imageQualitySection.Layout(GetBounds(margin + SafeArea.Left, y, imageQualityDesired.Width, imageQualityDesired.Height));
            y += imageQualityDesired.Height;

            if (_debugSection != null) {
                y += halfSpacing;
                var debugDesired = _debugSection.Measure(requestedWidth, double.PositiveInfinity).Request;
                _debugSection.Layout(GetBounds(margin + SafeArea.Left, y, debugDesired.Width, debugDesired.Height));
                y += debugDesired.Height;
            }

            y += margin;

            return new Size(width + SafeArea.HorizontalMargins, y);
        }


        public override void Draw(object sender, SKPaintSurfaceEventArgs e) {
            // Small screens use one column, so no divider is drawn.
            if (AppConstants.IsSmallScreen) return;

            // Works in canvas pixels; the half-pixel offset puts the line on a pixel centre. The
            // line runs from ContentMargin down to the height minus ContentMargin.
            var separatorPosition = e.Info.Width / 2 + 0.5f;
            e.Surface.Canvas.DrawLine(new SKPoint(separatorPosition, (float)AppConstants.ContentMargin), new SKPoint(separatorPosition, e.Info.Height - (float)AppConstants.ContentMargin),
                Colors.BorderColor().ToSKColor().ToPaint());
        }

        /// <summary>
        /// Posts the refresh to the main thread with Device.BeginInvokeOnMainThread and resolves
        /// INavigator each time the event fires.
        /// </summary>
        public void Context_UserLoginStatusChanged(object sender, EventArgs e) {
            Device.BeginInvokeOnMainThread(() => {
                var navigator = Resolver.Resolver.Resolve<INavigator>();
                navigator.RefreshAllViews();
            });
        }

    }
}
