/*
 * Builds and arranges a dashboard page from stacked panels: a shortcuts stack, an explore button
 * stack, a news grid, a trainings view, an optional events stack and a contact button.
 * AddDashboardControls creates the child views and BindShortcutsContext fills the shortcuts stack.
 * The two layout methods then stack those children, either in one column or split across two
 * columns. When a view model arrives, OnBindingContextChanged wires news, events, trainings, the
 * contact button and the selection commands into the children that were already created. Every
 * button tap goes through ExploreContainerSelectedAction, which forwards to the view model's
 * navigation or URL opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Services;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Dashboard.Abstract;
using VelbeVik.SubViews.DashboardDynamicTiles;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Settings;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Dashboard.IndustryAutomationDashboard
{
    public class IndustryAutomationDashboardGrid : BaseDashboardGrid
    {
        private DashboardContactInfoButton _contactInfoButton;
        /// <summary>
        /// Null unless ShowEventsShortcut was true when AddDashboardControls ran; the layout
        /// methods and OnBindingContextChanged skip it when null.
        /// </summary>
        private EventStack _eventStack;
        private ButtonStack<ShortcutsButton> _exploreContainer;
        private DashboardNewsGridControl _newsGridControlView;
        private TrainingView _trainingsView;

        /// <summary>
        /// Fills the shortcuts stack in a fixed order: My Industry first, then My Services only if
        /// ShowServiceShortcut, then one browser button per dynamic tile in enumeration order. With
        /// the service flag set and two tiles, that gives four buttons.
        /// </summary>
        protected override void BindShortcutsContext()
        {
            ShortcutsContainer.TranslationKey = "Explore_Title";
            ShortcutsContainer.Text = "Explore_Title".Localize();
            var items = new List<BaseStackButtonItem>(new BaseStackButtonItem[]
            {
                new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.MyIndustry,
                    Title = "Dashboard_MyIndustry_Title_IA".Localize(),
                    Icon = SvgImageProvider.MyIndustry32ButtonIconSource
                }
            });

            if (ShowServiceShortcut)
            {
               items.Add( new ShortcutsButtonItem
                    {
                       NavigationKey = NavigationTypeKey.MyServices,
                       Title = "Dashboard_MyServices_Title_IA".Localize(),
                       Icon = SvgImageProvider.IAServices32ButtonIconSource
                   });
            }

            // The explicit DashboardUrlTile type in foreach casts each element, so every entry in
            // DashboardDynamicTiles must be a DashboardUrlTile or the loop throws
            // InvalidCastException.
            foreach (DashboardUrlTile dashboardUrlTile in DashboardDynamicTiles)
            {
                items.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Browser,
                    NavigationUrl = dashboardUrlTile.Url,
                    Title = dashboardUrlTile.Label.Localize(),
                    Icon = ImageProxy.FromRawText(dashboardUrlTile.SvgFile, IconButtonKinds.BlackButton)
                });
            }
            
            ShortcutsContainer.BindingContext = items;
        }

        /// <summary>
        /// Creates every child view that the layout and binding code later dereference, so it has
        /// to run before OnBindingContextChanged and the layout passes. Without that, fields such
        /// as _contactInfoButton are still null.
        /// </summary>
        protected override void AddDashboardControls()
        {
            // The loyalty and calculator URLs are read once, from whatever view model is bound
            // now. If none is bound yet, both buttons keep an empty URL, and a tap then only calls
            // OpenRootWithNavigationTypeKey with the Browser key.
            var calculatorsUrl = string.Empty;
            var loyaltyOffersUrl = string.Empty;
            if (BindingContext is IndustryAutomationDashboardViewModel ctx)
            {
                calculatorsUrl = ctx.CalculatorsUrl;
                loyaltyOffersUrl = ctx.LoyaltyOffersUrl;
            }
            var  items= new List<BaseStackButtonItem>( new BaseStackButtonItem[]
                {
                    new ShortcutsButtonItem
                    {
                        NavigationKey = NavigationTypeKey.Browser,
                        NavigationUrl = loyaltyOffersUrl,
                        Title = "Dashboard_Loyalty_Title_IA".Localize(),
                        Icon = SvgImageProvider.LoyaltyOffersButtonIconSource
                    },
                    new ShortcutsButtonItem
                    {
                        NavigationKey = NavigationTypeKey.Browser,
                        NavigationUrl = calculatorsUrl,
                        Title = "Dashboard_Calculators_Title_IA".Localize(),
                        Icon = SvgImageProvider.CalculatorsButtonIconSource
                    },
                    new ShortcutsButtonItem
                    {
                        NavigationKey = NavigationTypeKey.MyTools,
                        Title = "Dashboard_Tools_Title_IA".Localize(),
                        Icon = SvgImageProvider.Tools32ButtonIconSource
                    },
                    new ShortcutsButtonItem
                    {
                        NavigationKey = NavigationTypeKey.MySelection,
                        Title = "Main_MySelectionButton_Title_IA".Localize(),
                        Icon = SvgImageProvider.MySelectionIconSource32
                    },
                    new ShortcutsButtonItem
                    {
                        NavigationKey = NavigationTypeKey.Documentation,
                        NavigationParameter = string.Empty,
                        Title = "Documents_Browser_Title_IA".Localize(),
                        Icon = SvgImageProvider.DocumentationSection32IconSource
                    }
                });

            // Each optional link button is added only when its URL is non-empty, appended after
            // the five fixed buttons in this order: internal FAQ, campaign, contacts, external
            // FAQ.
            if (!string.IsNullOrEmpty(FAQInternalUrl))
            {
                items.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Browser,
                    NavigationUrl = FAQInternalUrl,
                    Title = "Dashboard_FAQUrl_int".Localize(),
                    Icon = SvgImageProvider.FileFAQChineseIconSource
                });
            }

            if (!string.IsNullOrEmpty(CampaignUrl))
            {
                items.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Browser,
                    NavigationUrl = CampaignUrl,
                    Title = "Dashboard_PardotCampaign".Localize(),
                    Icon = SvgImageProvider.CampaignDashboardIconSource
                });
            }

            if (!string.IsNullOrEmpty(ContactUrl))
            {
                items.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Browser,
                    NavigationUrl = ContactUrl,
                    Title = "Dashboard_Contacts".Localize(),
                    Icon = SvgImageProvider.ContactsDashboardIconSource
                });
            }

            if (!string.IsNullOrEmpty(FAQUrl))
            {
                items.Add(new ShortcutsButtonItem
                {
                    NavigationKey = NavigationTypeKey.Browser,
                    NavigationUrl = FAQUrl,
                    Title = "Dashboard_FAQUrl_ext".Localize(),
                    Icon = SvgImageProvider.FileFAQChineseIconSource
                });
            }

            // Fixed button height 120 and minimum column width 150 let the stack decide how many
            // buttons fit per row from the width it is given.
            _exploreContainer = new ButtonStack<ShortcutsButton>
            {
               FixedButtonHeight =120, 
               MinimumColumnWidth = 150,
               Text = "Shortcuts_Title".Localize(),
               BindingContext = items
            };
            Children.Add(_exploreContainer);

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
        /// With shouldLayout false this only measures and returns the total height, with
        /// shouldLayout true it also positions each child at the shared left x. Each view advances
        /// y by its height plus StandardSpace, except the last (the contact button), which adds no
        /// trailing space. For example, starting at y 0 with heights 40, 200, 300, 150, 60 and
        /// space 10, and no event stack, it returns 790.
        /// </summary>
        protected override double LayoutSingleColumn(double y, bool shouldLayout)
        {
            var space = AppConstants.StandardSpace;

            var requestSize = ShortcutsContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;
            if (shouldLayout)
            {
                ShortcutsContainer.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, requestSize.Height));
            }
            y += requestSize.Height + space;

            requestSize = _exploreContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;
            if (shouldLayout)
            {
                _exploreContainer.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, requestSize.Height));
            }
            y += requestSize.Height + space;

            requestSize = _newsGridControlView.Measure(ColumnWidth, double.PositiveInfinity).Request;
            _newsGridControlView.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, requestSize.Height));
            y += requestSize.Height + space;

            requestSize = _trainingsView.Measure(ColumnWidth, double.PositiveInfinity).Request;
            if (shouldLayout)
            {
                _trainingsView.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, requestSize.Height));
            }
            y += requestSize.Height + space;

            // The events stack takes a slot only if it was created; otherwise the contact button
            // moves straight up under the trainings view.
            if (_eventStack != null)
            {
                requestSize = _eventStack.Measure (ColumnWidth, double.PositiveInfinity).Request;
                if (shouldLayout)
                {
                    _eventStack.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, requestSize.Height));
                }
                y += requestSize.Height + space;
            }

            requestSize = _contactInfoButton.Measure(ColumnWidth, double.PositiveInfinity).Request;
            if (shouldLayout)
            {
                _contactInfoButton.Layout(GetBounds(MarginLeft + ColumnSpacing, y, ColumnWidth, requestSize.Height));
            }

            y += requestSize.Height;

            return y;
        }

        /// <summary>
        /// Left column (x = MarginLeft + ColumnSpacing) holds shortcuts, explore and news; right
        /// column (one ColumnWidth plus another ColumnSpacing further right) holds trainings and
        /// events, both starting from the same y. y1 and y2 track each column's bottom, including a
        /// trailing space.
        /// </summary>
        protected override double LayoutDoubleColumn(double y, bool shouldLayout)
        {
            var space = AppConstants.StandardSpace;
            var y1 = y;
            var y2 = y;

            var requestSize = ShortcutsContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;
            ShortcutsContainer.Layout(GetBounds(MarginLeft + ColumnSpacing, y1, ColumnWidth, requestSize.Height));
            y1 += requestSize.Height + space;

            requestSize = _exploreContainer.Measure(ColumnWidth, double.PositiveInfinity).Request;
            if (shouldLayout)
            {
                _exploreContainer.Layout(GetBounds(MarginLeft + ColumnSpacing, y1, ColumnWidth, requestSize.Height));
            }
            y1 += requestSize.Height + space;

            requestSize = _newsGridControlView.Measure(ColumnWidth, double.PositiveInfinity).Request;
            _newsGridControlView.Layout(GetBounds(MarginLeft + ColumnSpacing, y1, ColumnWidth, requestSize.Height));
            y1 += requestSize.Height + space;

            requestSize = _trainingsView.Measure(ColumnWidth, double.PositiveInfinity).Request;
            if (shouldLayout)
            {
                _trainingsView.Layout(GetBounds((MarginLeft + 2 * ColumnSpacing) + ColumnWidth, y2, ColumnWidth,
                    requestSize.Height));
            }

            y2 += requestSize.Height + space;

            if (_eventStack != null)
            {
                requestSize = _eventStack.Measure (ColumnWidth, double.PositiveInfinity).Request;
                if (shouldLayout)
                {
                    _eventStack.Layout(GetBounds((MarginLeft + 2 * ColumnSpacing) + ColumnWidth, y2, ColumnWidth,
                        requestSize.Height));
                }
                y2 += requestSize.Height + space;
            }

            // The contact button goes into whichever column would end lower-placed less, i.e. the
            // shorter one, and ties go to the right column. The column that does not get it loses
            // its trailing space, so the return value is the real bottom edge. Example: y1 500, y2
            // 300, button 50, space 10 gives h1 550 and h2 350. The button is placed in the right
            // column at 300, h1 becomes 490, and 490 is returned.
            requestSize = _contactInfoButton.Measure(ColumnWidth, double.PositiveInfinity).Request;
            var h1 = y1 + requestSize.Height;
            var h2 = y2 + requestSize.Height;
            if (h1 < h2)
            {
                _contactInfoButton.Layout(GetBounds(MarginLeft + ColumnSpacing,h1 - requestSize.Height, ColumnWidth, requestSize.Height));
                h2 -= (space + requestSize.Height);
            }
            else
            {
                _contactInfoButton.Layout(GetBounds((MarginLeft + 2 * ColumnSpacing) + ColumnWidth, h2 - requestSize.Height, ColumnWidth, requestSize.Height));
                h1 -= (space + requestSize.Height);
            }

            return Math.Max(h1, h2);
        }

        /// <summary>
        /// One column on small screens, otherwise two.
        /// </summary>
        protected override int ColumnsCount => AppConstants.IsSmallScreen ? 1 : 2;

        /// <summary>
        /// Runs base handling first, then, only for an IndustryAutomationDashboardViewModel, binds
        /// the already created children. Handlers are attached to NewsListChanged and
        /// TrainingsChanged here, so later news and training updates reach the view without a new
        /// binding context.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is IndustryAutomationDashboardViewModel context)
            {
                SetContactInfoButton(context);

                // Subscribes only; the news grid's items are set when the view model raises
                // NewsListChanged, not here.
                context.NewsListChanged += OnNewsListChanged;

                if (_eventStack != null)
                {
                    _eventStack.BindingContext = context.Events;
                }

                SetTrainingsVisibilityAndDataBinding();

                context.TrainingsChanged += (sender, args) =>
                {
                    SetTrainingsVisibilityAndDataBinding();
                };

                _newsGridControlView.ShowMoreNewsButtonCommand = context.ShowMoreNewsCommand;
            }
        }

        /// <summary>
        /// Replaces the news grid's items with the view model's current list; does nothing if the
        /// binding context is no longer the dashboard view model.
        /// </summary>
        private void OnNewsListChanged(object sender, EventArgs eventArgs)
        {
            if (!(BindingContext is IndustryAutomationDashboardViewModel context))
            {
                return;
            }

            _newsGridControlView.ItemsSource = context.NewsInfo.NewsItems;
        }

        /// <summary>
        /// Also reassigns both stacks' selection commands so each tap closes over the current view
        /// model. The trainings view is removed only when there are no trainings and the user is
        /// logged in. With no trainings and a logged-out user, or with any trainings, it is added
        /// back if missing, and the membership checks prevent adding it twice.
        /// </summary>
        private void SetTrainingsVisibilityAndDataBinding()
        {
            if (!(BindingContext is IndustryAutomationDashboardViewModel context))
                return;

            ShortcutsContainer.SelectedCommand = new DelegateCommand<ShortcutsButtonItem>(item =>
            {
                ExploreContainerSelectedAction(item, context);
            });
            _exploreContainer.SelectedCommand = new DelegateCommand<ShortcutsButtonItem>(item =>
            {
                ExploreContainerSelectedAction(item, context);
            });

            if (!context.TrainingViewContext.Trainings.Any())
            {
                if (context.TrainingViewContext.AuthenticationManager.IsUserLoggedIn)
                {
                    if (Children.Any(c => c == _trainingsView))
                    {
                        Children.Remove(_trainingsView);
                    }
                }
                else
                {
                    if (Children.All(c => c != _trainingsView))
                    {
                        Children.Add(_trainingsView);
                    }
                }
            }
            else if (Children.All(c => c != _trainingsView))
            {
                Children.Add(_trainingsView);
            }

            // Clearing before assigning forces a binding-context change even when
            // TrainingViewContext is the same object, because Xamarin.Forms raises no change for
            // an identical value.
            _trainingsView.BindingContext = null;
            _trainingsView.BindingContext = context.TrainingViewContext;
        }

        /// <summary>
        /// Both branches are independent: an item with a non-None key and a non-empty URL (such as
        /// a Browser tile) triggers root navigation and then OpenUrl, while an item with key None
        /// and no URL does nothing.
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
        /// Expects GetContactInformationItem to return an item. The button's command is the first
        /// contact action's command, or null when the item has no actions.
        /// </summary>
        private void SetContactInfoButton(BaseDashboardViewModel context)
        {
            var contactInformationItem = context.GetContactInformationItem();
            _contactInfoButton.BindingContext = contactInformationItem;
            _contactInfoButton.Text = "Settings_Contact_Support_Button".Localize();
            _contactInfoButton.Command = contactInformationItem.ContactActions.FirstOrDefault()?.Command;
        }

        /// <summary>
        /// Calls the base MakeDirty, then InvalidateLayout so Xamarin.Forms runs a new measure and
        /// layout pass over the children.
        /// </summary>
        public void Refresh()
        {
            MakeDirty();
            InvalidateLayout();
        }
    }
}
