/*
 * Builds a settings section of debug tools: four read-only labels with installation and build
 * details, followed by thirteen tile buttons that switch servers, upload databases, show test
 * popups and run other diagnostic actions. The constructor creates every control and adds it to
 * Children. When the binding context becomes a SettingsViewModel, OnBindingContextChanged wires
 * the buttons to that view model's commands and fills the build labels. The popup and crash
 * buttons instead run private methods of this class. OnGoodLayout stacks all seventeen controls
 * vertically below whatever the base section lays out, and reports the total height.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.PopOutMenu;
using VelbeVik.Navigator;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using GoogleAnalytics = DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using Autofac.Core;
using Xamarin.Forms;
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications;

namespace VelbeVik.SubViews.Settings.Sections
{
    /// <summary>
    /// Settings section whose children are laid out by hand in OnGoodLayout rather than by a layout
    /// container, so any control added in Init must also be measured and placed there or it gets no
    /// bounds.
    /// </summary>
    public class DebugSection : BaseSettingsSection
    {
        #region Private members

        /// <summary>
        /// Each button starts with no Command; one is assigned only once a SettingsViewModel
        /// arrives as binding context.
        /// </summary>
        private TileButton2 _switchServerProductionButton;
        private TileButton2 _switchServerStageButton;
        private TileButton2 _switchServerTestButton;
        private TileButton2 _updateNowButton;
        private TileButton2 _uploadDatabaseButton;
        private TileButton2 _uploadBackupDatabaseButton;
        private TileButton2 _crashAppButton;
        private TileButton2 _showPopupButton;
        private TileButton2 _showNotificationButton;
        private TileButton2 _updateAhEventButton;
        private TileButton2 _testTrackingModeButton;
        private TileButton2 _sendSimpleLogButton;
        private TileButton2 _changeCdnButton;
        /// <summary>
        /// Only the installation label gets its text at construction; the commit, branch and build
        /// labels stay empty until OnBindingContextChanged runs with a SettingsViewModel.
        /// </summary>
        private ExtendedLabel _installationId;
        private ExtendedLabel _commitId;
        private ExtendedLabel _branchName;
        private ExtendedLabel _buildNumber;

        #endregion Private members

        #region Initialization and cleanup

        /// <summary>
        /// Everything is built eagerly here, so the fields are non-null before any binding or
        /// layout pass reads them.
        /// </summary>
        public DebugSection()
        {
            Init();
        }

        #endregion Initialization and cleanup

        #region Private methods

        /// <summary>
        /// The order of Children.Add calls here does not decide on-screen order; OnGoodLayout
        /// places the CDN and simple-log buttons before the upload buttons, unlike the add order
        /// below.
        /// </summary>
        private void Init()
        {
            SectionTitle = "Server Switcher";

            // Selectable so the installation id can be copied from the screen; no other label sets
            // IsSelectable.
            _installationId = new ExtendedLabel
            {
                Text = $"InstallationId: {GoogleAnalytics.GoogleAnalyticsClient.InstallationGuid}",
                FontStyle = FontStyleProvider.FSStandard,
                IsSelectable = true
            };

            Children.Add(_installationId);

            _commitId = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard
            };

            Children.Add(_commitId);

            _branchName = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard
            };

            Children.Add(_branchName);

            _buildNumber = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard
            };

            Children.Add(_buildNumber);

            // Most buttons set WrapText to false, keeping the caption on one line; the two popup
            // buttons and the ad-hoc event button leave WrapText unset.
            _switchServerProductionButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Prod Server"
            };

            Children.Add(_switchServerProductionButton);

            _switchServerStageButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Stage Server"
            };

            Children.Add(_switchServerStageButton);

            _switchServerTestButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Test Server"
            };

            Children.Add(_switchServerTestButton);

            _updateNowButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Update now"
            };

            Children.Add(_updateNowButton);

            _uploadDatabaseButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Upload DB"
            };

            Children.Add(_uploadDatabaseButton);

            _changeCdnButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Change CDN"
            };

            Children.Add(_changeCdnButton);

            _sendSimpleLogButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Try Send Simple Log file"
            };

            Children.Add(_sendSimpleLogButton);

            _uploadBackupDatabaseButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Upload backup DB"
            };

            Children.Add(_uploadBackupDatabaseButton);

            _crashAppButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Crash App"
            };

            Children.Add(_crashAppButton);

            _showPopupButton = new TileButton2
            {
                Text = "Show what's new popup",
                Kind = TileButton2.TileButtonStyle.WireFrame
            };

            Children.Add(_showPopupButton);

            _showNotificationButton = new TileButton2
            {
                Text = "Show notification popup",
                Kind = TileButton2.TileButtonStyle.WireFrame
            };

            Children.Add(_showNotificationButton);

            _updateAhEventButton = new TileButton2
            {
                Text = "Update Ad-hoc Event",
                Kind = TileButton2.TileButtonStyle.WireFrame
            };

            Children.Add(_updateAhEventButton);

            _testTrackingModeButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Test tracking mode"
            };

            Children.Add(_testTrackingModeButton);
        }

        #endregion Private methods

        #region Overrides

        /// <summary>
        /// Runs on every binding context change, so commands are rebuilt each time a new
        /// SettingsViewModel is bound.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            var vm = BindingContext as SettingsViewModel;

            // Any other context type, including null, leaves the previous commands and label texts
            // untouched.
            if (vm == null)
            {
                return;
            }

            // Most view model handlers are method groups wrapped in fresh DelegateCommands, while
            // the update-now, ad-hoc event and tracking-mode buttons reuse command objects the
            // view model already exposes.
            _switchServerProductionButton.Command = new DelegateCommand(vm.OnSwitchToProdServerCommandAsync);
            _switchServerStageButton.Command = new DelegateCommand(vm.OnSwitchToStageServerCommandAsync);
            _switchServerTestButton.Command = new DelegateCommand(vm.OnSwitchToTestServerCommandAsync);
            _changeCdnButton.Command = new DelegateCommand(vm.OnChangeCdnCommandAsync);
            _updateNowButton.Command = vm.UpdateNowCommand;
            // Crash and popup actions come from this class, not the view model, so they work the
            // same whatever the bound view model does.
            _crashAppButton.Command = new DelegateCommand(CrashAppCommand);
            _uploadDatabaseButton.Command = new DelegateCommand(vm.OnUploadDatabaseCommandAsync);
            _uploadBackupDatabaseButton.Command = new DelegateCommand(vm.OnUploadBackupDatabaseCommandAsync);
            // The lambdas await the popup tasks, so the popups are shown from the command's own
            // asynchronous flow.
            _showPopupButton.Command = new DelegateCommand(async () => await InflateWhatsNewPopup());
            _showNotificationButton.Command = new DelegateCommand(async () => await ShowNotificationPopup());
            _updateAhEventButton.Command = vm.UpdateAhEventCommand;
            _testTrackingModeButton.Command = vm.TestTrackingModeCommand;
            _sendSimpleLogButton.Command = new DelegateCommand(vm.OnTrySendSimpleLog);
            // These texts are read once per binding change; later changes to the view model
            // properties do not update the labels from here.
            _branchName.Text = $"Branch name: {vm.BranchName}";
            _commitId.Text = $"Commit Id: {vm.CommitId}";
            _buildNumber.Text = $"Build number: {vm.BuildNumber}";
        }

        #endregion Overrides

        #region Private methods

        /// <summary>
        /// Shows the what's-new popup centred at a point derived from this section's size, on
        /// whichever page is current in the navigation holder.
        /// </summary>
        private async Task InflateWhatsNewPopup()
        {
            var context = new WhatsNewPopOutContext();

            // Centre of this section's own size: with Width 300 and Height 800 the point is (150,
            // 400).
            var point = new Point(Width / 2.0, Height / 2.0);
            // The page is looked up through the resolver on each call rather than cached, so the
            // popup opens on the page current at click time.
            var currentNavigablePageHolder = Resolver.Resolve<ICurrentNavigablePageHolder>();
            var page = currentNavigablePageHolder.CurrentNavigablePage;

            await page.InflatePopOut<WhatsNewPopOutContext, VelbeVik.Controls.PopOutMenu.InflationStrategies.CenterAtPointInflationStrategy>(context, point);
        }

        /// <summary>
        /// Builds a notification popup context with fixed text, link and products, then inflates it
        /// on the current page without an explicit point.
        /// </summary>
        private async Task ShowNotificationPopup()
        {
            // Every product has IsPisProduct set to false; each entry supplies only a name and
            // CID.
            var products = new List<MassNotificationsProduct>()
            {
                new MassNotificationsProduct
                {
                    IsPisProduct = false,
                    Name = "Multi-standard DC charging station",
                    CID = "9AAC187614"
                },
                new MassNotificationsProduct
                {
                    IsPisProduct = false,
                    Name = "DC wallbox – 24kW",
                    CID = "9AAC187609"
                },
                new MassNotificationsProduct
                {
                    IsPisProduct = false,
                    Name = "High Power Charging",
                    CID = "9AAC404584"
                }
            };

            var testContext = new NotificationPopOutContext()
            {
                CloseCommand = new DelegateCommand(() => { }),
                Title = "This is notification title",
                Message = "This is test body and url  http://www.company.example Products from global.",
                UrlTitle = "URL Title test - click here",
                UrlLink = "http://www.google.pl",
                Products = products
            };

            var currentNavigablePageHolder = Resolver.Resolve<ICurrentNavigablePageHolder>();
            var page = currentNavigablePageHolder.CurrentNavigablePage;

            // If no page is current, the method finishes without showing anything.
            if (page != null)
            {
                await page.InflatePopOut<NotificationPopOutContext, VelbeVik.Controls.PopOutMenu.InflationStrategies.CenterAtPointInflationStrategy>(testContext);
            }
        }

        /// <summary>
        /// Throws on every call, so pressing the Crash App button always raises this exception from
        /// the command.
        /// </summary>
        private void CrashAppCommand()
        {
            throw new NullReferenceException("Test exception");
        }

        #endregion Private methods

        /// <summary>
        /// Lays the children out top to bottom at x = 0, each at its own measured size, and returns
        /// the full given width with the accumulated height.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // Starts stacking below the base section's content, whose height comes back from the
            // base layout call.
            var offsetY = base.OnGoodLayout(width, height, shouldLayout, measureConstraint).Height;

            // Measure
            var installationIdSize = _installationId.MeasureText(width, double.PositiveInfinity);
            // Every control is measured with the available width and unlimited height, so text and
            // buttons can grow as tall as their content needs.
            var commitIdSize = _commitId.MeasureText(width, double.PositiveInfinity);
            var branchNameSize = _branchName.MeasureText(width, double.PositiveInfinity);
            var buildNumberSize = _buildNumber.MeasureText(width, double.PositiveInfinity);
            // Buttons use Measure(...).Request, while labels use MeasureText; both yield a width
            // and height used for the bounds below.
            var switchServerProdSize = _switchServerProductionButton.Measure(width, double.PositiveInfinity).Request;
            var switchServerStageSize = _switchServerStageButton.Measure(width, double.PositiveInfinity).Request;
            var switchToTestSize = _switchServerTestButton.Measure(width, double.PositiveInfinity).Request;
            var changeCdnSize = _changeCdnButton.Measure(width, double.PositiveInfinity).Request;
            var updateNowSize = _updateNowButton.Measure(width, double.PositiveInfinity).Request;
            var sendSimpleLogSize = _sendSimpleLogButton.Measure(width, double.PositiveInfinity).Request;
            var uploadDbSize = _uploadDatabaseButton.Measure(width, double.PositiveInfinity).Request;
            var uploadbackupDbSize = _uploadBackupDatabaseButton.Measure(width, double.PositiveInfinity).Request;
            var crashAppSize = _crashAppButton.Measure(width, double.PositiveInfinity).Request;
            var showPopupSize = _showPopupButton.Measure(width, double.PositiveInfinity).Request;
            var showNotificationSize = _showNotificationButton.Measure(width, double.PositiveInfinity).Request;
            var updateAhEventSize = _updateAhEventButton.Measure(width, double.PositiveInfinity).Request;
            var testTrackingModeSize = _testTrackingModeButton.Measure(width, double.PositiveInfinity).Request;

            // Layout

            _installationId.Layout(GetBounds(0, offsetY, installationIdSize.Width, installationIdSize.Height));
            // Each step adds the child's height plus Spacing, so the next child starts just under
            // the previous one.
            offsetY += installationIdSize.Height + Spacing;

            _commitId.Layout(GetBounds(0, offsetY, commitIdSize.Width, commitIdSize.Height));
            offsetY += commitIdSize.Height + Spacing;

            _branchName.Layout(GetBounds(0, offsetY, branchNameSize.Width, branchNameSize.Height));
            offsetY += branchNameSize.Height + Spacing;

            _buildNumber.Layout(GetBounds(0, offsetY, buildNumberSize.Width, buildNumberSize.Height));
            offsetY += buildNumberSize.Height + Spacing;

            _switchServerProductionButton.Layout(GetBounds(0, offsetY, switchServerProdSize.Width,
                switchServerProdSize.Height));
            offsetY += switchServerProdSize.Height + Spacing;

            _switchServerStageButton.Layout(GetBounds(0, offsetY, switchServerStageSize.Width,
                switchServerStageSize.Height));
            offsetY += switchServerStageSize.Height + Spacing;

            _switchServerTestButton.Layout(GetBounds(0, offsetY, switchToTestSize.Width,
                switchToTestSize.Height));
            offsetY += switchToTestSize.Height + Spacing;

            // The CDN button is placed right after the server buttons, ahead of update-now,
            // although it was added to Children later.
            _changeCdnButton.Layout(GetBounds(0, offsetY, changeCdnSize.Width,
                changeCdnSize.Height));
            offsetY += changeCdnSize.Height + Spacing;

            _updateNowButton.Layout(GetBounds(0, offsetY, updateNowSize.Width, updateNowSize.Height));
            offsetY += updateNowSize.Height + Spacing;

            _sendSimpleLogButton.Layout(GetBounds(0, offsetY, sendSimpleLogSize.Width, sendSimpleLogSize.Height));
            offsetY += sendSimpleLogSize.Height + Spacing;

            _uploadDatabaseButton.Layout(GetBounds(0, offsetY, uploadDbSize.Width, uploadDbSize.Height));
            offsetY += uploadDbSize.Height + Spacing;

            _uploadBackupDatabaseButton.Layout(GetBounds(0, offsetY, uploadbackupDbSize.Width,
                uploadbackupDbSize.Height));
            offsetY += uploadbackupDbSize.Height + Spacing;

            _crashAppButton.Layout(GetBounds(0, offsetY, crashAppSize.Width, crashAppSize.Height));
            offsetY += crashAppSize.Height + Spacing;

            _showPopupButton.Layout(GetBounds(0, offsetY, showPopupSize.Width,
                showPopupSize.Height));
            offsetY += showPopupSize.Height + Spacing;

            _showNotificationButton.Layout(GetBounds(0, offsetY, showNotificationSize.Width,
                showNotificationSize.Height));
            offsetY += showNotificationSize.Height + Spacing;

            _updateAhEventButton.Layout(GetBounds(0, offsetY, updateAhEventSize.Width,
                updateAhEventSize.Height));
            offsetY += updateAhEventSize.Height + Spacing;

            _testTrackingModeButton.Layout(GetBounds(0, offsetY, testTrackingModeSize.Width,
                testTrackingModeSize.Height));
            // No Spacing after the last button. With a base height of 40, seventeen children each
            // 30 tall and Spacing 10, the result is 40 + 17 × 30 + 16 × 10 = 710.
            offsetY += testTrackingModeSize.Height;

            // The width returned is the width passed in, not the widest child, so the section
            // claims the whole available width.
            return new Size(width, offsetY);
        }

    }
}
