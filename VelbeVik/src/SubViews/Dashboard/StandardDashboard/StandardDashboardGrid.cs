/*
 * Builds the standard dashboard out of stacked tile containers and content views, lays them out in
 * one or two columns, and keeps them in step with a StandardDashboardViewModel.
 * BindShortcutsContext fills the shared ShortcutsContainer, and AddDashboardControls creates the
 * remaining controls and adds them to Children. OnBindingContextChanged wires the selection
 * commands and subscribes to the view model's change events, whose handlers rebind a container and
 * trigger a new layout. The layout methods measure each control at ColumnWidth with unbounded
 * height, stack them by advancing a y cursor, and return the bottom edge. The fields
 * _exclusivesVisible and _eventStack (null when no events are shown) decide which optional
 * controls the layout includes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Application;
using VelbeVik.SubViews.Dashboard.Abstract;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Settings;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Utilities.Image;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Dashboard.StandardDashboard
{
    public class StandardDashboardGrid : BaseDashboardGrid
    {
        #region Controls

        private DashboardContactInfoButton _contactInfoButton;
        /// <summary>
        /// Stays null unless ShowEventsShortcut was true when AddDashboardControls ran, so both
        /// layout methods and OnBindingContextChanged check it for null before use.
        /// </summary>
        private EventStack _eventStack;
        private ExclusivesView _exclusivesView;
        /// <summary>
        /// Set only by SetExclusivesContextAndVisibility, and both layout methods read it to decide
        /// whether to include _exclusivesView; while it is still false, that view is neither
        /// measured nor placed.
        /// </summary>
        private bool _exclusivesVisible;
        private ButtonStack<ShortcutsButton> _exploreContainer;
        private DashboardNewsGridControl _newsGridControlView;
        /// <summary>
        /// Holds null when the view model's value is empty, so AddDashboardControls adds the
        /// German/Swiss webinars explore tile only for a non-empty URL.
        /// </summary>
        private string _germanSwissWebinarsUrl;
        private ButtonStack<DashboardNewProductButton> _recentlyViewedContainer;
        private ButtonStackWithPlaceholder<DashboardNewProductButton> _favoritesProductsContainer;
        private TrainingView _trainingsView;

        #endregion

        #region Events

        /// <summary>
        /// Builds the tile list for the shared ShortcutsContainer: four fixed tiles first, then the
        /// optional ones appended in this order, then one tile per dynamic tile; the finished list
        /// becomes the container's BindingContext.
        /// </summary>
        protected override void BindShortcutsContext()
        {
            ShortcutsContainer.TranslationKey = "Explore_Title";
            ShortcutsContainer.Text = "Explore_Title".Localize();
            var shortcutItems = new List<BaseStackButtonItem>
            {
                new ShortcutsButtonItem
                {
                    // The offering tile leads to the tab page when the offering tab is visible,
                    // and to the standalone offering page otherwise.
                    NavigationKey = IsOfferingTabVisible
                        ? NavigationTypeKey.MyOfferingTabPage
                        : NavigationTypeKey.OfferingPage,
                    Title = "Dashboard_MyProduct_Title".Localize(),
                    Icon = SvgImageProvider.Offering32ButtonIconSource
                },
                new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.IndustriesPage,
                    Title = "Dashboard_MyIndustry_Title".Localize(),
                    Icon = SvgImageProvider.MyIndustry32ButtonIconSource
                },
                new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.BusinessesPage,
                    Title = "Dashboard_MyBusiness_Title".Localize(),
                    Icon = SvgImageProvider.MyBusiness32ButtonIconSource
                },
                new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.WebinarsPage,
                    Title = "Dashboard_WebinarCaseStudy".Localize(),
                    Icon = SvgImageProvider.WebinarsDashboardIconSource
                }
            };

            if (IsPriceListAvailable)
            {
                shortcutItems.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.PriceList,
                    Title = "Dashboard_PriceList".Localize(),
                    Icon = SvgImageProvider.OurBusinessMoneyCash,
                });
            }

            // URL tiles use NavigationTypeKey.Navigation together with a NavigationUrl, so
            // ExploreContainerSelectedAction skips root navigation for them and only opens the
            // URL; an empty URL leaves the tile out.
            if (!string.IsNullOrEmpty(FAQUrl))
            {
                shortcutItems.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Navigation,
                    NavigationUrl = FAQUrl,
                    Title = "Dashboard_FAQUrl_ext".Localize(),
                    Icon = SvgImageProvider.FileFAQChineseIconSource,
                });
            }

            if (!string.IsNullOrEmpty(FAQInternalUrl))
            {
                shortcutItems.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Navigation,
                    NavigationUrl = FAQInternalUrl,
                    Title = "Dashboard_FAQUrl_int".Localize(),
                    Icon = SvgImageProvider.FileFAQChineseIconSource,
                });
            }

            if (IsAdHocEventAvailable)
            {
                shortcutItems.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.AdHocEventPage,
                    Title = AdHocEventTitle,
                    Icon = SvgImageProvider.AdHocDashboardIconSource,
                });
            }

            if (IsEFinderEventAvailable)
            {
                shortcutItems.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.EFinder,
                    Title = "Dashboard_EFinder".Localize(),
                    Icon = SvgImageProvider.LorviRioMagnifyingGlass
                });
            }

            if (ShowServiceShortcut)
            {
                shortcutItems.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.ServicePage,
                    Title = "Dashboard_MyServices_Title".Localize(),
                    Icon = SvgImageProvider.Services32ButtonIconSource
                });
            }

            // Each dynamic tile becomes a URL tile whose Label is used as a localization key and
            // whose icon is built from the tile's raw SVG text.
            foreach (var dashboardUrlTile in DashboardDynamicTiles)
            {
                shortcutItems.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Navigation,
                    NavigationUrl = dashboardUrlTile.Url,
                    Title = dashboardUrlTile.Label.Localize(),
                    Icon = ImageProxy.FromRawText(dashboardUrlTile.SvgFile, IconButtonKinds.BlackButton)
                });
            }

            ShortcutsContainer.BindingContext = shortcutItems;
        }

        /// <summary>
        /// Creates every dashboard control except ShortcutsContainer and adds it to Children,
        /// including the exclusives and trainings views; SetExclusivesContextAndVisibility and
        /// SetTrainingsVisibilityAndDataBinding may later remove them again.
        /// </summary>
        protected override void AddDashboardControls()
        {
            var exploreItems = new List<BaseStackButtonItem>
            {
                new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.ToolsPage,
                    Title = "Dashboard_Tools_Title".Localize(),
                    Icon = SvgImageProvider.Tools32ButtonIconSource
                },
                new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Scanner,
                    Title = "Barcode_Scanner_Title".Localize(),
                    Icon = SvgImageProvider.Barcode32IconSource
                },
                new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.MySelectionList,
                    Title = "Main_MySelectionButton_Title".Localize(),
                    Icon = SvgImageProvider.MySelectionIconSource32,
                },
                new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.SharePointPage,
                    NavigationParameter = string.Empty,
                    Title = "Documents_Browser_Title".Localize(),
                    Icon = SvgImageProvider.DocumentationSection32IconSource
                }
            };

            // Optional explore tiles are appended after the four fixed ones, each only when its
            // URL is non-empty.
            if (!string.IsNullOrEmpty(CampaignUrl))
            {
                exploreItems.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Navigation,
                    NavigationUrl = CampaignUrl,
                    Title = "Dashboard_PardotCampaign".Localize(),
                    Icon = SvgImageProvider.CampaignDashboardIconSource
                });
            }

            if (!string.IsNullOrEmpty(ContactUrl))
            {
                exploreItems.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Navigation,
                    NavigationUrl = ContactUrl,
                    Title = "Dashboard_Contacts".Localize(),
                    Icon = SvgImageProvider.ContactsDashboardIconSource
                });
            }

            if (!string.IsNullOrEmpty(_germanSwissWebinarsUrl))
            {
                exploreItems.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Navigation,
                    NavigationUrl = _germanSwissWebinarsUrl,
                    Title = "Dashboard_GermanSwissWebinars".Localize(),
                    Icon = SvgImageProvider.GermanSwissWebinars
                });
            }

            // Explore tiles use a fixed height of 120 and columns at least 150 wide; the product
            // stacks below use fixed 200-wide columns instead.
            _exploreContainer = new ButtonStack<ShortcutsButton>
            {
                FixedButtonHeight = 120,
                MinimumColumnWidth = 150,
                Text = "Shortcuts_Title".Localize(),
                BindingContext = exploreItems
            };
            Children.Add(_exploreContainer);

            // Favorites use the placeholder variant of the stack, while recently viewed uses
            // HideIfEmpty, so an empty favorites list still occupies the stack while an empty
            // recently viewed list does not.
            _favoritesProductsContainer = new ButtonStackWithPlaceholder<DashboardNewProductButton>
            {
                Text = "Dashboard_FavoritesProducts".Localize(),
                FixedColumnWidth = 200,
                FixedButtonHeight = 150,
            };
            Children.Add(_favoritesProductsContainer);

            _recentlyViewedContainer = new ButtonStack<DashboardNewProductButton>
            {
                HideIfEmpty = true,
                Text = "Dashboard_RecentlyViewed".Localize(),
                FixedColumnWidth = 200,
                FixedButtonHeight = 150
            };
            Children.Add(_recentlyViewedContainer);

            _exclusivesView = new ExclusivesView();
            Children.Add(_exclusivesView);

            // The event stack is only created here, so a later change to ShowEventsShortcut has no
            // effect on an already-built grid.
            if (ShowEventsShortcut)
            {
                _eventStack = new EventStack("Dashboard_Events_Title".Localize())
                {
                    DisplayElements = 6
                };
                Children.Add(_eventStack);
            }

            _trainingsView = new TrainingView();
            Children.Add(_trainingsView);

            _contactInfoButton = new DashboardContactInfoButton();
            Children.Add(_contactInfoButton);

            _newsGridControlView = new DashboardNewsGridControl();
            Children.Add(_newsGridControlView);
        }

        /// <summary>
        /// Stacks every control in one column at x = MarginLeft + ColumnSpacing and adds
        /// StandardSpace after each one except the last. For example, starting at y = 0 with a
        /// 200-high shortcuts container and a space of 10, the explore container starts at 210.
        /// With shouldLayout false, the guarded controls are only measured, so the returned height
        /// can be computed without moving them.
        /// </summary>
        protected override double LayoutSingleColumn(double y, bool shouldLayout)
        {
            var lastForceSpace = AppConstants.StandardSpace;

            //Overview
            var size = ShortcutsContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
                ShortcutsContainer.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, size.Height));

            y = y + size.Height + lastForceSpace;

            //Explore
            size = _exploreContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
                _exploreContainer.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, size.Height));

            y = y + size.Height + lastForceSpace;

            //Campaigns
            if (_exclusivesVisible)
            {
                size = _exclusivesView.Measure(ColumnWidth, double.PositiveInfinity).Request;

                if (shouldLayout)
                    _exclusivesView.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, size.Height));

                y = y + size.Height + lastForceSpace;
            }

            //Favorites
            size = _favoritesProductsContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
                _favoritesProductsContainer.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, size.Height));

            y = y + size.Height + lastForceSpace;

            //Recently viewed
            size = _recentlyViewedContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
                _recentlyViewedContainer.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, size.Height));

            y = y + size.Height + lastForceSpace;

            //News 
            size = _newsGridControlView.Measure(ColumnWidth, double.PositiveInfinity).Request;

            _newsGridControlView.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, size.Height));

            y = y + size.Height + lastForceSpace;

            //Trainings 
            size = _trainingsView.Measure(ColumnWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
                _trainingsView.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, size.Height));

            y = y + size.Height + lastForceSpace;

            // Events
            if (_eventStack != null)
            {
                size = _eventStack.Measure(ColumnWidth, double.PositiveInfinity).Request;

                if (shouldLayout)
                    _eventStack.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, size.Height));

                y = y + size.Height + lastForceSpace;
            }

            // Contact
            size = _contactInfoButton.Measure(ColumnWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
                _contactInfoButton.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, size.Height));

            // No space is added after the contact button, so the returned y is the button's bottom
            // edge.
            y = y + size.Height;

            return y;
        }

        /// <summary>
        /// Splits the controls into two cursors: y1 for the left column (shortcuts, explore, news)
        /// and y2 for the right column (exclusives, favorites, recently viewed, trainings, events).
        /// Right-column controls sit at x = MarginLeft + ColumnSpacing + ColumnWidth +
        /// ColumnSpacing. The contact button then goes into whichever column ends higher.
        /// </summary>
        protected override double LayoutDoubleColumn(double y, bool shouldLayout)
        {
            var lastForceSpace = AppConstants.StandardSpace;

            //Overview and explore actions
            double y1 = y, y2 = y;

            var size = ShortcutsContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;

            ShortcutsContainer.Layout(GetBounds(MarginLeft + ColumnSpacing, y1, ColumnWidth, size.Height));

            y1 = y1 + size.Height + lastForceSpace;

            //Explore
            size = _exploreContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;

            _exploreContainer.Layout(GetBounds(MarginLeft + ColumnSpacing, y1, ColumnWidth, size.Height));

            y1 = y1 + size.Height + lastForceSpace;

            //News
            size = _newsGridControlView.Measure(ColumnWidth, double.PositiveInfinity).Request;

            _newsGridControlView.Layout(GetBounds(MarginLeft + ColumnSpacing, y1, ColumnWidth, size.Height));

            y1 = y1 + size.Height + lastForceSpace;

            //Campaigns
            if (_exclusivesVisible)
            {
                size = _exclusivesView.Measure(ColumnWidth, double.PositiveInfinity).Request;

                if (shouldLayout)
                    _exclusivesView.Layout(GetBounds(MarginLeft + ColumnSpacing + ColumnWidth + ColumnSpacing, y2, ColumnWidth, size.Height));

                y2 = y2 + size.Height + lastForceSpace;
            }

            //Favorite products
            size = _favoritesProductsContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
                _favoritesProductsContainer.Layout(GetBounds(MarginLeft + ColumnSpacing + ColumnWidth + ColumnSpacing, y2, ColumnWidth, size.Height));

            y2 = y2 + size.Height + lastForceSpace;

            //Recently viewed
            size = _recentlyViewedContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
                _recentlyViewedContainer.Layout(GetBounds(MarginLeft + ColumnSpacing + ColumnWidth + ColumnSpacing, y2, ColumnWidth, size.Height));

            y2 = y2 + size.Height + lastForceSpace;

            //Trainings 
            size = _trainingsView.Measure(ColumnWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
                _trainingsView.Layout(GetBounds(MarginLeft + ColumnSpacing + ColumnWidth + ColumnSpacing, y2, ColumnWidth, size.Height));

            y2 = y2 + size.Height + lastForceSpace;

            // Events
            if (_eventStack != null)
            {
                size = _eventStack.Measure(ColumnWidth, double.PositiveInfinity).Request;

                if (shouldLayout)
                    _eventStack.Layout(GetBounds(MarginLeft + ColumnSpacing + ColumnWidth + ColumnSpacing, y2, ColumnWidth, size.Height));

                y2 = y2 + size.Height + lastForceSpace;
            }

            //Contact
            size = _contactInfoButton.Measure(ColumnWidth, double.PositiveInfinity).Request;

            // Each value is the bottom the button would reach if it were placed at the end of that
            // column.
            var leftBottom = y1 + size.Height;
            var rightBottom = y2 + size.Height;

            // On a tie the button goes to the right column. For example, with y1 = 900, y2 = 700
            // and a button height of 60, leftBottom is 960 and rightBottom is 760, so the button sits in the
            // right column at 700.
            if (leftBottom < rightBottom)
            {
                _contactInfoButton.Layout(GetBounds(MarginLeft + ColumnSpacing, leftBottom - size.Height, ColumnWidth, size.Height));
                // Takes back the button's height and the trailing space from the column that did
                // not get the button, so that column's bottom becomes its last control's bottom
                // edge (y2 − StandardSpace).
                rightBottom = rightBottom - (lastForceSpace + size.Height);
            }
            else
            {
                _contactInfoButton.Layout(GetBounds(MarginLeft + ColumnSpacing + ColumnWidth + ColumnSpacing, rightBottom - size.Height, ColumnWidth, size.Height));
                // Continuing the example above with a space of 10, leftBottom becomes 960 − 70 =
                // 890, so the method returns max(890, 760) = 890.
                leftBottom = leftBottom - (lastForceSpace + size.Height);
            }

            return Math.Max(leftBottom, rightBottom);
        }

        /// <summary>
        /// Small screens get one column; all other screens get two.
        /// </summary>
        protected override int ColumnsCount => AppConstants.IsSmallScreen ? 1 : 2;

        /// <summary>
        /// Does anything only when the new context is a StandardDashboardViewModel. It connects
        /// commands and change events to that view model and applies the current exclusives,
        /// trainings, events and contact state right away.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (BindingContext is StandardDashboardViewModel m)
            {
                // Stored before the base call and normalized so that an empty string becomes null,
                // which AddDashboardControls treats as "no webinars tile".
                _germanSwissWebinarsUrl = !string.IsNullOrEmpty(m.GermanSwissWebinarsUrl) ? m.GermanSwissWebinarsUrl : null;
            }

            base.OnBindingContextChanged();

            if (BindingContext is StandardDashboardViewModel context)
            {
                SetContactInfoButton(context);

                // Shortcut and explore tiles share one selection handler, which captures this view
                // model.
                ShortcutsContainer.SelectedCommand =
                    new DelegateCommand<ShortcutsButtonItem>(item => ExploreContainerSelectedAction(item, context));

                _exploreContainer.SelectedCommand =
                    new DelegateCommand<ShortcutsButtonItem>(item => ExploreContainerSelectedAction(item, context));


                // Selecting a favorite opens the product by its content key, and "show more" goes
                // straight to the view model's command.
                _favoritesProductsContainer.SelectedCommand = new DelegateCommand<DashboardNewProductItem>(item => { context.OpenWithContentKey(item.ContentKey); });
                _favoritesProductsContainer.ShowMoreCommand = context.ShowMoreFavoritesProductsCommand;

                // The tracking call is awaited before the product opens, so the product opens only
                // after tracking completes.
                _recentlyViewedContainer.SelectedCommand = new DelegateCommand<DashboardNewProductItem>(async item =>
                {
                    await context.TrackEventInAppCenterUserOpensProductFromRecentlyViewedSection();
                    context.OpenWithContentKey(item.ContentKey);
                });

                context.NewsListChanged += OnNewsListChanged;
                context.RecentlyViewedProductsChanged += RecentlyViewedProductsChanged;
                context.FavoritesProductsChanged += FavoritesProductsChanged;

                // Events are bound only when the stack exists; there is no change event for them
                // here, so they are set once per binding change.
                if (_eventStack != null)
                {
                    (_eventStack).BindingContext = context.Events;
                }

                // Trainings and exclusives are applied once here for the current state; the
                // subscriptions that follow keep them updated on later changes.
                SetTrainingsVisibilityAndDataBinding();

                context.ExclusivesChanged += ExclusivesChanged;

                SetExclusivesContextAndVisibility();

                // The lambda reruns the whole trainings visibility and binding step on every
                // change.
                context.TrainingsChanged += (sender, args) => { SetTrainingsVisibilityAndDataBinding(); };

                _newsGridControlView.ShowMoreNewsButtonCommand = context.ShowMoreNewsCommand;
            }
        }

        /// <summary>
        /// Tiles with a key other than Navigation open a root page with the tile's parameter, and
        /// tiles with a non-empty URL open that URL. For example, an FAQ tile (key Navigation, URL
        /// set) only opens its URL, while a Navigation tile with an empty URL does nothing.
        /// </summary>
        private static void ExploreContainerSelectedAction(ShortcutsButtonItem item, BaseDashboardViewModel context)
        {
            if (item.NavigationKey != NavigationTypeKey.Navigation)
            {
                context.OpenRootWithNavigationTypeKey(item.NavigationKey, item.NavigationParameter);
            }

            if (!string.IsNullOrEmpty(item.NavigationUrl))
            {
                context.OpenUrl(item.NavigationUrl);
            }
        }

        /// <summary>
        /// Rebinds favorites from the view model, rebuilds the buttons on the main thread, and
        /// invalidates the layout so the grid is measured again at the new height; it is ignored if
        /// the context is no longer a StandardDashboardViewModel.
        /// </summary>
        private void FavoritesProductsChanged(object sender, EventArgs e)
        {
            if (!(BindingContext is StandardDashboardViewModel context))
                return;

            _favoritesProductsContainer.BindingContext = context.FavoritesProducts;
            Device.BeginInvokeOnMainThread(_favoritesProductsContainer.UpdateButtons);

            InvalidateLayout();
        }

        /// <summary>
        /// Only swaps the news items source; unlike the product handlers, it requests no new
        /// layout.
        /// </summary>
        private void OnNewsListChanged(object sender, EventArgs eventArgs)
        {
            if (!(BindingContext is StandardDashboardViewModel context))
                return;

            _newsGridControlView.ItemsSource = context.NewsInfo.NewsItems;
        }

        /// <summary>
        /// Works like FavoritesProductsChanged but marks the grid dirty and forces an immediate
        /// layout instead of only invalidating it.
        /// </summary>
        private void RecentlyViewedProductsChanged(object sender, EventArgs e)
        {
            if (!(BindingContext is StandardDashboardViewModel context))
                return;

            _recentlyViewedContainer.BindingContext = context.RecentlyViewedProducts;
            Device.BeginInvokeOnMainThread(_recentlyViewedContainer.UpdateButtons);

            MakeDirty();
            ForceLayout();
        }

        /// <summary>
        /// Reacts only while the binding context is a StandardDashboardViewModel, then reapplies
        /// the exclusives state.
        /// </summary>
        private void ExclusivesChanged(object sender, EventArgs e)
        {
            var context = BindingContext as StandardDashboardViewModel;

            if (context == null)
            {
                return;
            }

            SetExclusivesContextAndVisibility();
        }

        /// <summary>
        /// For a logged-in user, the section is shown only when at least one exclusive item exists,
        /// and the banner follows the view model. For a logged-out user, or with no view model, the
        /// banner and section are always shown. For example, a logged-in user with zero items sets
        /// _exclusivesVisible to false, the view is removed from Children, and both layouts skip
        /// it.
        /// </summary>
        private void SetExclusivesContextAndVisibility()
        {
            var context = BindingContext as StandardDashboardViewModel;
            if (context != null && context.IsUserLoggedIn)
            {
                _exclusivesView.BannerVisible = context.IsExclusivesBannerVisible();
                _exclusivesView.UserLogged = true;
                _exclusivesView.MoreElementsInfoViewCommand = context.GoToMyProfileCommand;
                _exclusivesVisible = context.ExclusiveItems.Any();
            }
            else
            {
                _exclusivesView.BannerVisible = true;
                _exclusivesView.UserLogged = false;
                _exclusivesVisible = true;
            }

            // With no view model, the view's data and command both become null, while the section
            // still counts as visible.
            _exclusivesView.BindingContext = context?.ExclusiveItems;
            _exclusivesView.MoreElementsInfoViewCommand = context?.GoToMyProfileCommand;

            // Membership is checked by type rather than by reference, then Children is brought in
            // line with _exclusivesVisible without adding the view twice.
            var added = base.Children.Any(c => c is ExclusivesView);
            if (_exclusivesVisible)
            {
                if (!added)
                {
                    Children.Add(_exclusivesView);
                }
            }
            else if (added)
            {
                Children.Remove(_exclusivesView);
            }
        }

        /// <summary>
        /// Decides whether the trainings view belongs in Children. It is removed when there are no
        /// trainings and the user is logged in, kept or added when the user is logged out, and kept
        /// or added whenever trainings exist. A non-StandardDashboardViewModel context leaves
        /// everything unchanged.
        /// </summary>
        private void SetTrainingsVisibilityAndDataBinding()
        {
            var context = BindingContext as StandardDashboardViewModel;

            if (context == null)
                return;

            if (!context.TrainingViewContext.Trainings.Any())
            {
                if (context.IsUserLoggedIn)
                {
                    if (Children.Any(c => c == _trainingsView))
                    {
                        Children.Remove(_trainingsView);
                    }
                }
                else //user not logged in
                {
                    // This checks by reference, so the view is added only when it is not already a
                    // child.
                    if (Children.All(c => !(c == _trainingsView)))
                    {
                        Children.Add(_trainingsView);
                    }
                }
             
            }
            else
            {
                if (Children.All(c => !(c == _trainingsView)))
                {
                    Children.Add(_trainingsView);
                }
            }

            // Clearing the context first makes the next assignment a real change even when
            // TrainingViewContext is the same object, because setting an equal BindingContext does
            // not raise a change.
            _trainingsView.BindingContext = null;
            _trainingsView.BindingContext = context.TrainingViewContext;
        }

        #endregion

        /// <summary>
        /// Binds the contact button to the view model's contact item and runs the first contact
        /// action's command; with no actions, the command is null.
        /// </summary>
        private void SetContactInfoButton(BaseDashboardViewModel context)
        {
            var contactInformationItem = context.GetContactInformationItem();
            _contactInfoButton.BindingContext = contactInformationItem;
            _contactInfoButton.Text = "Settings_Contact_Support_Button".Localize();
            _contactInfoButton.Command = contactInformationItem.ContactActions.FirstOrDefault()?.Command;
        }
    }
}
