/*
 * Builds the Chinese dashboard's shortcut buttons and lays them out in a single column.
 * BindShortcutsContext assembles ShortcutsButtonItem entries from fixed items plus items gated by
 * flags, URLs and dynamic tiles that the base grid copied from the view model. It then sets that
 * list as the container's binding context. After the base binding runs, the grid replaces the
 * selection command with one that handles both navigation keys and plain URLs. It also subscribes
 * to news list changes so the buttons are invalidated on the main thread.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Controls.Dashboard;
using VelbeVik.SubViews.Dashboard.Abstract;
using VelbeVik.SubViews.Products;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using Xamarin.Forms;
using VelbeVik.SubViews.Dashboard;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Dashboard.ChineseDashboard
{
    public class ChineseDashboardGrid : BaseDashboardGrid
    {
        protected override void BindShortcutsContext()
        {
            // Null when the bound context is not a ChineseDashboardViewModel; the news indicators
            // then receive null instead of a function.
            var context = (this.BindingContext as ChineseDashboardViewModel);
            ShortcutsContainer.Text = "Explore_Title".Localize();

            // Four unconditional entries open the list; every later entry is appended in the order
            // written below.
            var shortcutsButtonItems = new List<BaseStackButtonItem>()
            {
                new ShortcutsButtonItem()
                {
                    // NavigationKey is what ExploreContainerSelectedAction hands to the view
                    // model's OpenRootWithNavigationTypeKey when the button is picked.
                    NavigationKey = NavigationTypeKey.MyProductView,
                    Title = "Dashboard_MyProduct_Title".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.Offering32ButtonIconSource
                },
                new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.MyIndustryView,
                    Title = "Dashboard_MyIndustry_Title".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.MyIndustry32ButtonIconSource
                },
                new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.MyBusinessView,
                    Title = "Dashboard_MyBusiness_Title".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.MyBusiness32ButtonIconSource
                },
                new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.NewsList,
                    Title = "Dashboard_News_Title".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.News32ButtonIconSource,
                    IsNewContentAvailable = context?.IsNewNewsContentAvailable
                },
            };

            // The events entry's indicator is a lambda that re-reads the current binding context
            // on each evaluation and returns false when no BaseDashboardViewModel is bound.
            if (this.ShowEventsShortcut)
            {
                shortcutsButtonItems.Add(
                    new ShortcutsButtonItem()
                    {
                        NavigationKey = NavigationTypeKey.EventBrowser,
                        Title = "Dashboard_Events_Title".Localize(),
                        Icon = VelbeVik.Utilities.Image.SvgImageProvider.Events32ButtonIconSource,
                        IsNewContentAvailable = () => (this.BindingContext as BaseDashboardViewModel)?.IsNewEventsContentAlreadyViewed ?? false
                    });
            }

            // Always present; its indicator is the view model's function, so it reflects the news
            // service state when evaluated.
            shortcutsButtonItems.Add(new ShortcutsButtonItem()
            {
                NavigationKey = NavigationTypeKey.NewsNotifications,
                Title = "Dashboard_Notifications_Title".Localize(),
                Icon = VelbeVik.Utilities.Image.SvgImageProvider.NewsNotifications32IconSource,
                IsNewContentAvailable = context?.IsNewNewsNotificationContentAvailable
            });

            shortcutsButtonItems.Add(new ShortcutsButtonItem()
            {
                NavigationKey = NavigationTypeKey.Tools,
                Title = "Dashboard_Tools_Title".Localize(),
                Icon = VelbeVik.Utilities.Image.SvgImageProvider.Tools32ButtonIconSource
            });

            // Opens a web view with DashboardMarketingSalesGuid as its navigation parameter; the
            // base binding copied both this flag and the value from the view model.
            if (IsDashboardMarketingSalesTileVisible)
            {
                shortcutsButtonItems.Add(new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.WebView,
                    NavigationParameter = DashboardMarketingSalesGuid,
                    Title = "Dashboard_MarketingSalesInternal".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.ChinaMarketingSalesIconSource
                });
            }

            // Four more unconditional entries; the documents browser gets an empty string as its
            // navigation parameter.
            shortcutsButtonItems.AddRange(new List<BaseStackButtonItem>()
            {
                new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.BarcodeScanner,
                    Title = "Barcode_Scanner_Title".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.Barcode32IconSource
                },
                new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.MySelectionView,
                    Title = "Main_MySelectionButton_Title".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.MySelectionIconSource32
                },
                new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.DocumentsBrowserContext,
                    NavigationParameter = string.Empty,
                    Title = "Documents_Browser_Title".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.DocumentationSection32IconSource
                },
                new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.Webinar,
                    Title = "Dashboard_WebinarCaseStudy".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.WebinarsDashboardIconSource
                }});

            // Shown only when the view model reported a price list at binding time; the flag is
            // not reloaded by dashboard refreshes.
            if (IsPriceListAvailable)
            {
                shortcutsButtonItems.Add(new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.ChinaPriceList,
                    Title = "Dashboard_PriceList".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.OurBusinessMoneyCash
                });
            }

            // URL entries use NavigationKey.None, so selection skips navigation and only opens
            // NavigationUrl. Because the base grid stores empty URLs as null, each entry appears
            // only when a URL was supplied.
            if (!string.IsNullOrEmpty(FAQUrl))
            {
                shortcutsButtonItems.Add(new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.None,
                    NavigationUrl = FAQUrl,
                    Title = "Dashboard_FAQUrl_ext".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.FileFAQChineseIconSource
                });
            }

            if (!string.IsNullOrEmpty(FAQInternalUrl))
            {
                shortcutsButtonItems.Add(new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.None,
                    NavigationUrl = FAQInternalUrl,
                    Title = "Dashboard_FAQUrl_int".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.FileFAQChineseIconSource
                });
            }

            if (!string.IsNullOrEmpty(CampaignUrl))
            {
                shortcutsButtonItems.Add(new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.None,
                    NavigationUrl = CampaignUrl,
                    Title = "Dashboard_PardotCampaign".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.CampaignDashboardIconSource
                });
            }

            if (!string.IsNullOrEmpty(ContactUrl))
            {
                shortcutsButtonItems.Add(new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.None,
                    NavigationUrl = ContactUrl,
                    Title = "Dashboard_Contacts".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.ContactsDashboardIconSource
                });
            }

            // Titled with the text fetched by ReloadAdHocEventInfo, which the base binding waits
            // for before building this list.
            if (this.IsAdHocEventAvailable)
            {
                shortcutsButtonItems.Add(new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.AdHocEvent,
                    Title = AdHocEventTitle,
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.AdHocDashboardIconSource
                });
            }

            if (ShowServiceShortcut)
            {
                shortcutsButtonItems.Add(new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.MyServices,
                    Title = "Dashboard_MyServices_Title".Localize(),
                    Icon = VelbeVik.Utilities.Image.SvgImageProvider.Services32ButtonIconSource
                });
            }

            // Each dynamic tile becomes a URL entry with a localized label and an icon built from
            // its raw SVG text. Tiles come after all fixed and flagged entries.
            foreach (var dynamicDashboardButton in this.DashboardDynamicTiles)
            {
                shortcutsButtonItems.Add(new ShortcutsButtonItem()
                {
                    NavigationKey = NavigationTypeKey.None,
                    NavigationUrl = dynamicDashboardButton.Url,
                    Title = dynamicDashboardButton.Label.Localize(),
                    Icon = Controls.ControlsBase.ImageProxy.FromRawText(dynamicDashboardButton.SvgFile, Controls.BasicControls.IconButtonKinds.BlackButton)
                });
            }

            // Assigning a fresh list as the binding context is how the container receives its
            // items; the base grid calls this method again on each dashboard refresh.
            this.ShortcutsContainer.BindingContext = shortcutsButtonItems;
        }

        /// <summary>
        /// Adds nothing beyond the banner, shortcuts container and social panel created by the base
        /// grid.
        /// </summary>
        protected override void AddDashboardControls() { }

        protected override double LayoutSingleColumn(double y, bool shouldLayout)
        {
            // Measured at the column width with unbounded height, so the container grows to fit
            // all its rows.
            var size = this.ShortcutsContainer.Measure(this.ColumnWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
            {
                // Placed one column spacing in from the left safe inset; a measure-only pass just
                // reports the size.
                this.ShortcutsContainer.Layout(this.GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, size.Height));
            }

            // Returns the starting y plus the container height.
            return y + size.Height;
        }

        protected override double LayoutDoubleColumn(double y, bool shouldLayout)
        {
            // Uses the same layout for two columns, since the shortcuts fill a single column
            // either way.
            return this.LayoutSingleColumn(y, shouldLayout);
        }

        /// <summary>
        /// Runs the base binding first, which assigns its own SelectedCommand; the command set
        /// below then replaces it.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var context = this.BindingContext as ChineseDashboardViewModel;

            if (context != null)
            {
                this.ShortcutsContainer.SelectedCommand = new Services.Utilities.DelegateCommand<ShortcutsButtonItem>((item) =>
                {
                    ExploreContainerSelectedAction(item, context);
                });

                // Each Chinese view model bound here adds this handler to its NewsListChanged
                // event.
                context.NewsListChanged += OnNewsListChanged;
            }
        }

        /// <summary>
        /// The two checks are independent. An item with both a key and a URL navigates and then
        /// opens the URL, while URL entries with NavigationKey.None only open the URL.
        /// </summary>
        private static void ExploreContainerSelectedAction(ShortcutsButtonItem item, BaseDashboardViewModel context)
        {
            if (item.NavigationKey != NavigationTypeKey.None)
            {
                context.OpenRootWithNavigationTypeKey(item.NavigationKey, item.NavigationParameter);
            }

            if (!string.IsNullOrEmpty(item.NavigationUrl))
            {
                context.OpenUrl(item.NavigationUrl);
            }

        }

        /// <summary>
        /// Invalidates every BaseStackButton in the container on the main thread so the buttons
        /// redraw with their new-content indicators; other children are skipped.
        /// </summary>
        private void OnNewsListChanged(object sender, EventArgs eventArgs)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var child in this.ShortcutsContainer.Children)
                {
                    (child as BaseStackButton)?.Invalidate();
                }
            });
        }
    }
}
