/*
 * Lays out a dashboard page as a vertical stack: an optional status banner, a shortcuts button
 * stack with subclass content in one or two columns, then a social media panel near the bottom.
 * Subclasses build the shortcut items and column layouts through the abstract methods.
 * OnBindingContextChanged copies state from a BaseDashboardViewModel into protected fields before
 * it calls them. OnGoodLayout serves both measuring and arranging, placing children only when
 * shouldLayout is true. View model events later reload the fields, rebuild the shortcuts and force
 * a new layout on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Controls.Other;
using VelbeVik.SubViews.DashboardDynamicTiles;
using Xamarin.Forms;
using VelbeVik.Services.Utilities;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Products;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.SubViews.Dashboard.Abstract
{
    public abstract class BaseDashboardGrid : TileButtonBase2
    {
        private readonly StatusInfoBanner _serverInfoBanner;
        private readonly SocialMediaPanel _socialMediaPanel;
        /// <summary>
        /// Shared with subclasses, which set its items and place it in their column layouts; the
        /// base binding gives it a default SelectedCommand.
        /// </summary>
        protected readonly ButtonStack<ShortcutsButton> ShortcutsContainer;

        protected IEnumerable<DashboardUrlTile> DashboardDynamicTiles;

        /// <summary>
        /// Last fixed column width and column count pushed to the shortcut stacks. Both start at 0,
        /// so the first CalculateButtonStackColumnWidth call always applies its values.
        /// </summary>
        private int _buttonStackFixedColumnWidth;
        private int _columnsCount;
        /// <summary>
        /// Set from the view model during binding; OnGoodLayout and the status event handler invoke
        /// it to decide whether the banner stays visible.
        /// </summary>
        private Func<bool> _isOnNonProdServer;
        private bool _isInternetConnection;
        private bool _marginsSet;

        protected string AdHocEventTitle;
        protected bool IsOfferingTabVisible;
        protected bool IsPriceListAvailable;
        protected bool IsDashboardMarketingSalesTileVisible;
        /// <summary>
        /// Passed unchanged as the navigation parameter of the marketing sales shortcut.
        /// </summary>
        protected Tuple<Guid, bool> DashboardMarketingSalesGuid;
        protected string CampaignUrl;
        protected string ContactUrl;
        protected string FAQUrl;
        protected string FAQInternalUrl;
        protected double ColumnSpacing;
        protected double ColumnWidth;
        protected bool IsAdHocEventAvailable;
        protected bool IsEFinderEventAvailable;
        protected double MarginLeft;
        protected bool ShowServiceShortcut;
        protected bool ShowEventsShortcut;



        protected abstract void BindShortcutsContext();
        protected abstract void AddDashboardControls();
        protected abstract double LayoutSingleColumn(double y, bool shouldLayout);
        protected abstract double LayoutDoubleColumn(double y, bool shouldLayout);

        protected BaseDashboardGrid()
        {
            this.ColumnSpacing = 3 * AppConstants.StandardSpace;
            this.ColumnsCount = 1;

            this.BackgroundColor = Colors.DashboardBackgroundColor();

            this._serverInfoBanner = new StatusInfoBanner();
            this.Children.Add(this._serverInfoBanner);

            // FixedNumberOfColumns here is only a starting value; CalculateButtonStackColumnWidth
            // overwrites it with 2 or 4 whenever its inputs change.
            this.ShortcutsContainer = new ButtonStack<ShortcutsButton>
            {
                FixedNumberOfColumns = 2,
                FixedButtonHeight = 120,
                MinimumColumnWidth = 150,
            };
            this.Children.Add(this.ShortcutsContainer);

            this._socialMediaPanel = new SocialMediaPanel();
            this.Children.Add(this._socialMediaPanel);
        }

        protected override bool IsDrawable => false;

        /// <summary>
        /// Get-only and set to 1 in the constructor, but subclasses may override it. The switch in
        /// OnGoodLayout handles only 1 and 2, so any other count adds no content height.
        /// </summary>
        protected virtual int ColumnsCount { get; }


        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            this.SetMargins();

            // Side safe-area insets apply only in landscape, where height is not greater than
            // width; in portrait the content spans the full width.
            this.MarginLeft = height > width ? 0 : this.SafeArea.Left;
            var marginRight = height > width ? 0 : this.SafeArea.Right;
            var layoutWidth = width - this.MarginLeft - marginRight;

            double y = 2 * AppConstants.StandardSpace;

            // The banner shows on a non-production server or without internet. It is measured at
            // the full width rather than layoutWidth, and pushes the content down by its height.
            if (this._isOnNonProdServer.Invoke() || !this._isInternetConnection)
            {
                var size = this._serverInfoBanner.Measure(width, double.PositiveInfinity).Request;

                if (shouldLayout)
                {
                    this._serverInfoBanner.Layout(this.GetBounds(0, 0, size.Width, size.Height));
                }

                y += size.Height;
            }
            else
            {
                // Otherwise the banner is laid out as a zero-sized rectangle just off the top-left
                // corner to hide it, even during a measure-only pass.
                this._serverInfoBanner.Layout(this.GetBounds(-1, -1, 0, 0));
            }

            var xSpacingCount = this.ColumnsCount + 1;
            var totalXSpacing = xSpacingCount * this.ColumnSpacing;

            // One spacing falls on each side of every column. With one column, a layout width of
            // 400 and ColumnSpacing 24, ColumnWidth = floor((400 - 2*24) / 1) = 352.
            this.ColumnWidth = Math.Floor((layoutWidth - totalXSpacing) / this.ColumnsCount);
            this.CalculateButtonStackColumnWidth();

            switch (this.ColumnsCount)
            {
                case 1:
                    y += this.LayoutSingleColumn(y, shouldLayout);
                    break;
                case 2:
                    y += this.LayoutDoubleColumn(y, shouldLayout);
                    break;
            }

            var socialPanelSize = this._socialMediaPanel.Measure(width, height);

            y += 2 * AppConstants.StandardSpace;

            // Unbounded height means a scrolling measure. The panel directly follows the content,
            // and the returned height is content plus panel plus the bottom inset.
            if (double.IsPositiveInfinity(height))
            {
                if (shouldLayout)
                {
                    this._socialMediaPanel.Layout(this.GetBounds(width / 2 - socialPanelSize.Request.Width / 2, y, socialPanelSize.Request.Width, socialPanelSize.Request.Height));
                }

                return new Size(width, y + socialPanelSize.Request.Height + this.SafeArea.Bottom);
            }

            // With bounded height and room to spare, the panel is pushed to the bottom. For
            // example, height 800, bottom inset 0, StandardSpace 8 and panel height 60 give y =
            // 800 - 0 - 8 - 60 = 732. If the content is taller, the panel stays right after it.
            if ((y + socialPanelSize.Request.Height + AppConstants.StandardSpace + this.SafeArea.Bottom) < height)
            {
                y = height - this.SafeArea.Bottom - AppConstants.StandardSpace - socialPanelSize.Request.Height;
            }

            if (shouldLayout)
            {
                this._socialMediaPanel.Layout(this.GetBounds(width / 2 - socialPanelSize.Request.Width / 2, y, socialPanelSize.Request.Width, socialPanelSize.Request.Height));
            }

            y += socialPanelSize.Request.Height;

            return new Size(width, y + this.SafeArea.Bottom);
        }

        private void CalculateButtonStackColumnWidth()
        {
            // Button columns are 150 wide in portrait on UWP and 100 elsewhere. A content column
            // wider than 550 gets four button columns instead of two; a ColumnWidth of 600 gives
            // 4.
            var fixedColumnWidth = AppConstants.IsPortrait && Xamarin.Forms.Device.RuntimePlatform == Device.UWP ? 150 : 100;
            var columnsCount = this.ColumnWidth > 550 ? 4 : 2;

            // Writes to the stacks only when a value changed, so repeated layout passes do not
            // reassign identical settings.
            if (this._buttonStackFixedColumnWidth != fixedColumnWidth || columnsCount != this._columnsCount)
            {
                this._buttonStackFixedColumnWidth = fixedColumnWidth;
                this._columnsCount = columnsCount;

                foreach (var child in this.Children)
                {
                    // Applies to every shortcuts stack among Children, not only
                    // ShortcutsContainer.
                    if (child is ButtonStack<ShortcutsButton> buttonStackShortcuts)
                    {
                        buttonStackShortcuts.FixedColumnWidth = this._buttonStackFixedColumnWidth;
                        buttonStackShortcuts.FixedNumberOfColumns = this._columnsCount;
                    }
                }
            }
        }

        private void SetMargins()
        {
            // Runs its loop only on the first layout pass; afterwards _marginsSet stays true and
            // child margins are left alone.
            if (!this._marginsSet)
            {
                foreach (var child in this.Children)
                {
                    if (child is ButtonStack<ShortcutsButton> || child is ButtonStack<DashboardNewProductButton>)
                    {
                        child.Margin = new Thickness(0, AppConstants.StandardSpace, 0, AppConstants.StandardSpace);
                    }
                }

                this._marginsSet = true;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context or any other context type leaves the grid unbound.
            var context = this.BindingContext as BaseDashboardViewModel;

            if (context == null)
            {
                return;
            }

            // wait for Task to stabilize values 
            Task.Run(async () =>
            {
                await this.ReloadAdHocEventInfo(context);
            }).Wait();

            // These fields must be filled before BindShortcutsContext, which builds the shortcut
            // items from them.
            this.LoadUrls(context);
            this.LoadShortcutsVisibilityFlags(context);

            IsPriceListAvailable = context.IsPriceListAvailable;
            DashboardMarketingSalesGuid = context.DashboardMarketingSalesGuid;
            IsDashboardMarketingSalesTileVisible = context.IsDashboardMarketingSalesTileVisible;

            // Each refresh reloads the ad hoc event and visibility flags, rebuilds the shortcuts
            // and forces a fresh layout. The work is posted to the main thread because it touches
            // views.
            context.DashboardRefreshed += (sender, args) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.ReloadAdHocEventInfo(context);
                    this.LoadShortcutsVisibilityFlags(context);
                    this.BindShortcutsContext();
                    this.MakeDirty();
                    this.ForceLayout();
                });
            };

            // Updates the banner text and the connection flag. On a non-production server the
            // banner is visible whatever the connection state, so refreshing it is enough.
            // Otherwise a relayout is needed to show or hide it.
            context.StatusInfoBannerRefreshed += (sender, args) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this._serverInfoBanner.SetStatusLabelText(context.IsInternetConnection);
                    this._isInternetConnection = context.IsInternetConnection;

                    if (this._isOnNonProdServer.Invoke())
                    {
                        this._serverInfoBanner.Refresh();
                        return;
                    }

                    this.MakeDirty();
                    this.ForceLayout();
                });
            };

            this.BindShortcutsContext();
            this.AddDashboardControls();

            // Default handler that opens the item's navigation key; a subclass can replace it
            // after calling this base method.
            this.ShortcutsContainer.SelectedCommand = new DelegateCommand<ShortcutsButtonItem>((item) =>
            {
                context.OpenRootWithNavigationTypeKey(item.NavigationKey, item.NavigationParameter);
            });

            this._socialMediaPanel.BindingContext = context.SocialMediaContext;

            // Stored for OnGoodLayout, which invokes it on every pass.
            this._isOnNonProdServer = context.IsOnNonProdServer;
            this._isInternetConnection = context.IsInternetConnection;

            this._serverInfoBanner.SetStatusLabelText(context.IsInternetConnection);
            this._serverInfoBanner.Refresh();
        }

        private void LoadUrls(BaseDashboardViewModel context)
        {
            // Empty strings are stored as null, so an absent URL has a single representation.
            CampaignUrl = !string.IsNullOrEmpty(context.CampaignUrl) ? context.CampaignUrl : null;
            ContactUrl = !string.IsNullOrEmpty(context.ContactUrl) ? context.ContactUrl : null;
            FAQInternalUrl = !string.IsNullOrEmpty(context.FAQInternalUrl) ? context.FAQInternalUrl : null;
            FAQUrl = !string.IsNullOrEmpty(context.FAQUrl) ? context.FAQUrl : null;
        }

        private void LoadShortcutsVisibilityFlags(BaseDashboardViewModel context)
        {
            if (context != null)
            {
                ShowServiceShortcut = context.ShowServiceShortcut;
                ShowEventsShortcut = context.ShowEventsShortcut;
                IsOfferingTabVisible = context.IsOfferingTabVisible;
                IsEFinderEventAvailable = context.IsEFinderEnabled;
                this.DashboardDynamicTiles = context.DashboardDynamicTiles;
            }
        }

        private async Task ReloadAdHocEventInfo(BaseDashboardViewModel context)
        {
            // The title is fetched only when an event is available; otherwise the previous
            // AdHocEventTitle is kept.
            IsAdHocEventAvailable = context.IsAdHocEventAvailable;

            if (IsAdHocEventAvailable)
            {
                AdHocEventTitle = await context.AdHocEventTitle();
            }
        }
    }
}
