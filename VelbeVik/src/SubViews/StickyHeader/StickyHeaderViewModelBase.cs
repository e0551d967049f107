using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.StickyHeader;
using VelbeVik.Navigator;
using VelbeVik.Pages;
using VelbeVik.Services.BusinessStream;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Image;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.SubViews.StickyHeader
{
    /// <summary>
    /// Defines the view model to use with <see cref="StickyHeaderView"/>
    /// </summary>
    public abstract class StickyHeaderViewModelBase: VelbeVik.Base.GenericViewModel.ViewModelBase
    {
        /// <summary>
        /// These services are resolved when the field initializers run, which is before the
        /// constructor body calls InitNewViewModel.
        /// </summary>
        protected readonly INavigationElementService NavigationElementService = Resolver.Resolve<INavigationElementService>();
        protected readonly IBusinessStreamService BusinessStreamService = Resolver.Resolve<IBusinessStreamService>();
        private readonly IStickyHeaderNavigator _navigator = Resolver.Resolve<IStickyHeaderNavigator>();

        protected bool UseCustomNavigationElement;

        private bool _noSecondNavigationLevel;
        private List<Section> _sections;
        private Section _selectedSection;

        /// <summary>
        /// Object with details on all the available functions.
        /// </summary>
        protected NavigationElement Element;
        
        /// <summary>
        /// Abstract function for showing content on the form
        /// </summary>
        /// <param name="navigationElement"></param>
        /// <returns></returns>
        protected abstract Task ShowContent(NavigationElement navigationElement);

        /// <summary>
        /// Abtract function for showing the page for the second navigation level.
        /// What content to show here will be decided by the implementation and
        /// might differ between implementations.
        /// </summary>
        /// <returns></returns>
        protected abstract Task ShowSecondLevel();
       
        /// <summary>
        /// This event is raised when <see cref="NoSecondNavigationLevel"/> property is changed.
        /// </summary>
        public event EventHandler<bool> NoSecondNavigationLevelChanged
        {
            // Subscriptions are held weakly, so a subscriber that is never removed does not keep
            // the view model alive.
            add =>  WeakEventManager.WeakSubscribe(value); 
            remove =>  WeakEventManager.Unsubscribe(value.Target, nameof(NoSecondNavigationLevelChanged));
        }

        /// <summary>
        /// Raises the <see cref="NoSecondNavigationLevelChanged"/> event
        /// </summary>
        public void RaiseNoSecondNavigationLevelChanged()
        {
            WeakEventManager.InvokeHandlers(nameof(NoSecondNavigationLevelChanged), this, NoSecondNavigationLevel);
        }

        /// <summary>
        /// True when there is no second navigation level. Raises <see cref="NoSecondNavigationLevelChanged"/> when set.
        /// </summary>
        public bool NoSecondNavigationLevel
        {
            get => _noSecondNavigationLevel;
            set
            {
                _noSecondNavigationLevel = value;
                RaiseNoSecondNavigationLevelChanged();
            }
        }

        /// <summary>
        /// Overridable function for setting the root element name.
        /// The root element is the main element through all the content.
        /// </summary>
        public virtual string GetRootElementName() => String.Empty;

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="useCustomNavigationElement">
        /// If set to true, CreateCustomNavigationElement() will be called before InitNewViewModel(), which will use the created navigation element as the "Element" for global rendering. 
        /// Default false
        /// </param>
        /// <param name="initVmInConstructor">
        /// default true.
        /// It should only be false if you need to deal with some initialization logic in your class (so it can happen before InitNewViewModel())
        /// about Indexes, and IndustryName.
        /// </param>
        protected StickyHeaderViewModelBase(bool useCustomNavigationElement = false, bool initVmInConstructor = true)
        {
            UseCustomNavigationElement = useCustomNavigationElement;
            if (initVmInConstructor)
                Task.Run(InitNewViewModel).Wait();
        }

        /// <summary>
        /// Loads the root navigation element, creates the sections and the navigation commands.
        /// </summary>
        protected virtual async Task InitNewViewModel()
        {
            if (UseCustomNavigationElement)
            {
                // A custom element is not checked for null, so the default
                // CreateCustomNavigationElement, which returns null, fails at Element.SubItems.
                Element = await CreateCustomNavigationElement();
            }
            else
            {
                Element = NavigationElementService.Get(GetRootElementName());
                if (Element == null)
                    return;
            }

            var sections = new List<Section>();
            foreach (var subElement in Element.SubItems)
            {
                if (subElement == null)
                    continue;

                var section = new Section()
                {
                    Icon = SvgImageProvider.GetImageProxyByKey(subElement.ContentItem),
                    Element = subElement,
                    Title = subElement.ContentItem?.Title,
                    AutomationId = subElement.ContentItem != null ? $"{subElement.ContentItem.Type}-{subElement.ContentItem.Key}" : null
                };

                if (UseCustomNavigationElement)
                {
                    if (subElement.SubItems != null)
                    {
                        // The custom sub-items are copied out before FillSubItems, and afterwards
                        // only those whose ContentKey is not already present are added back.
                        var customItems = subElement.SubItems.ToArray();
                        NavigationElementService.FillSubItems(subElement);
                        foreach (var customItem in customItems)
                        {
                            if (!subElement.SubItems.Any(c => c.ContentKey == customItem.ContentKey))
                                subElement.SubItems.Add(customItem);
                        }
                    }
                    else
                    {
                        NavigationElementService.FillSubItems(subElement);
                    }
                    section.SubSections = CreateSubSections(subElement);
                }

                // Sub-sections are built lazily when accessed, so enabling the filter can trigger
                // service loads for every section.
                if (!FilterEmptySections() || section.SubSections.Any())
                    sections.Add(section);
            }

            Sections = sections;
            // Each command can run only while no navigation is in progress, and the busy flag is
            // set and cleared inside each action.
            ShowSecondLevelCommand = new DelegateCommand(ShowSecondLevelAction, () => !IsNavigationBusy);
            ShowThirdLevelCommand = new DelegateCommand<NavigationElement>(ShowThirdLevelAction, e => !IsNavigationBusy);
            ShowContentCommand = new DelegateCommand<NavigationElement>(ShowContentAction, e => !IsNavigationBusy);
        }

        public List<string> FilteredContentKeys { get; set; }
        
        /// <summary>
        /// Entry point from the view for the second stage of the top navigattion
        /// </summary>
        private async void ShowSecondLevelAction()
        {
            IsNavigationBusy = true;
            // Without a selected section the level falls back to First, even though the
            // second-level content is still shown.
            CurrentNavigationLevel = SelectedSection != null ? NavigationLevel.Second : NavigationLevel.First;
            await ShowSecondLevel();
            IsNavigationBusy = false;
        }

        /// <summary>
        /// Entry point from the view for the fourth and last stage of the top navigattion
        /// </summary>
        private async void ShowContentAction(NavigationElement navigationElement)
        {
            IsNavigationBusy= true;
            CurrentNavigationLevel = NavigationLevel.Fourth;
            await ShowContent(navigationElement);
            IsNavigationBusy = false;
        }

        /// <summary>
        /// Entry point from the view for the third stage of the top navigattion
        /// </summary>
        private async void ShowThirdLevelAction(NavigationElement navigationElement)
        {
            IsNavigationBusy = true;
            CurrentNavigationLevel = NavigationLevel.Third;
            // The third level uses the same ShowContent as the fourth, and only the recorded level
            // differs.
            await ShowContent(navigationElement);
            IsNavigationBusy = false;
        }

        /// <summary>
        /// Used to display a specific view based on the view type key.
        /// </summary>
        /// <param name="key">The <see cref="NavigationTypeKey"/> to show.</param>
        /// <param name="navigationParameter">Specific object to send into the Views Datacontext (Use as "ParentViewModel")</param>
        protected async Task ShowView(NavigationTypeKey key, object navigationParameter)
        {
            await _navigator.ShowStickyHeaderContent(key, navigationParameter);
            // The key is recorded only after the navigator has finished showing the view.
            CurrentNavigationKey = key;
        }

        /// <summary>
        /// Clears current navigation keys and maintains navigation back to prior guided task step.
        /// </summary>
        public void GoBack()
        {
            if (CurrentNavigationLevel == NavigationLevel.Fourth)
            {
                // Leaving the fourth level also clears the current view key to NullView.
                CurrentNavigationKey = NavigationTypeKey.NullView;
            }
            // Each call goes up one level, and nothing happens at First.
            if (CurrentNavigationLevel > NavigationLevel.First)
            {
                CurrentNavigationLevel = (NavigationLevel)((int)CurrentNavigationLevel - 1);
            }
        }

        /// <summary>
        /// Overridable property to force SubSection not displayed.
        /// </summary>
        /// <returns>Set to true to force not to display the SubSection, even if SubSections are available.</returns>
        public virtual bool ForceHideSubsections()
        {
            return false;
        }

        /// <summary>
        /// Overridable function to flter out sections that are empty. Will only filter out empty sections that are the child of a sub section that is empty.
        /// </summary>
        /// <returns>True to filter out empty sub sections, false to keep empty sub sections. Default is false.</returns>
        protected virtual bool FilterEmptySections()
        {
            return false;
        }

        /// <summary>
        /// Function to easily set the context menu view model
        /// </summary>
        /// <param name="viewModel"></param>
        public void SetContextMenuViewModel(VelbeVik.Base.GenericViewModel.ViewModelBase viewModel)
        {
            var vm = _navigator.CurrentNavigablePage?.BindingContext as DashboardPageViewModel;

            if (vm == null)
                return;

            vm.ContentViewModel = viewModel;
        }

        /// <summary>
        /// Creates a custom navigation element.
        /// This will be used for entire page rendering flow, instead of fetching it from the x.starters or product document service
        /// </summary>
        /// <returns>The created <see cref="NavigationElement"/></returns>
        protected virtual Task<NavigationElement> CreateCustomNavigationElement()
        {
            return Task.FromResult<NavigationElement>(null);
        }

        /// <summary>
        /// Creates the sub sections to use with the <see cref="SubSectionStickyHeaderControl"/>
        /// </summary>
        protected virtual List<Section> CreateSubSections(NavigationElement navigationElement)
        {
            var subSections = new List<Section>();
            // The elements must already have their SubItems loaded and a non-null ContentItem,
            // because Title is read from it directly.
            foreach (var element in navigationElement.SubItems)
            {
                subSections.Add(new Section()
                {
                    Element = element,
                    Title = element.ContentItem.Title,
                    FilteredContentKeys = FilteredContentKeys

                });
            }

            return subSections;
        }

        /// <summary>
        /// Enables multi selection on second navigation bar
        /// </summary>
        public bool MultiselectionEnabled { get; protected set; }

        /// <summary>
        /// The navigation element for the current level
        /// </summary>
        public object GetNavigationElement() => Element;

        /// <summary>
        /// Use this to hide the expanded SubSection during initialization of a deeplink. 
        /// Prior to the introduction of routing - when a user would select a deeplink and the context was not
        /// being rendered for the first time the subsection was hidden to to match U9 behavior. We have discontinued 
        /// U9ish behavior on the first call to display context when selecting a deeplink but retained it when the user 
        /// would reselect the hyperlink.
        /// </summary>
        public bool NoSubsections { get; set; }

        /// <summary>
        /// Shows the content defined in the routing data
        /// </summary>
        public DelegateCommand ShowContentCommand { get; private set; }

        /// <summary>
        /// Gets the flag whether the business stream is being currently loaded.
        /// </summary>
        public bool IsNavigationBusy { get; private set; }

        /// <summary>
        /// Function called by the second navigation bar.
        /// </summary>
        public DelegateCommand ShowSecondLevelCommand { get; private set; }

        /// <summary>
        /// Function called by the Third and Fifth navigation bars.
        /// </summary>
        public DelegateCommand ShowThirdLevelCommand { get; private set; }

        /// <summary>
        /// Collection of items for this sticky header
        /// </summary>
        public List<Section> Sections
        {
            get => _sections;
            set
            {
                _sections = value;
                RaisePropertyChanged(() => Sections);
            }
        }

        /// <summary>
        /// Selected section
        /// </summary>
        public Section SelectedSection
        {
            get => _selectedSection;
            set
            {
                _selectedSection = value;
                // NoSubsections is true only when a section is selected, its SubSections list is
                // empty and hiding is not forced. With a null section it is false.
                NoSubsections = _selectedSection?.SubSections?.Count == 0 && !ForceHideSubsections();
                RaisePropertyChanged(() => SelectedSection);
            }
        }

        private List<Section> _selectedSections = new List<Section>();

        public List<Section> SelectedSections
        {
            get => _selectedSections;
            set
            {
                _selectedSections = value;
                RaisePropertyChanged(() => SelectedSections);
            }
        }

        /// <summary>
        /// NavigationTypeKey for the currently visible View
        /// </summary>
        public NavigationTypeKey CurrentNavigationKey { get; protected set; }

        /// <summary>
        /// NavigationLevel for the currently visible View
        /// </summary>
        public NavigationLevel CurrentNavigationLevel { get; protected set; }

        /// <summary>
        /// Defines the Section used for <see cref="SubSectionStickyHeaderControl"/>
        /// </summary>
        public class Section 
        {
            protected readonly INavigationElementService NavigationElementService = Resolver.Resolve<INavigationElementService>();

            protected List<Section> _subSections;
            public Section()
            {
                // Every new section gets a new Guid, so sections built again from the same element
                // have different ids.
                Guid = Guid.NewGuid();
            }

            /// <summary>
            /// The guid for the given section.
            /// </summary>
            public Guid Guid { get; }

            /// <summary>
            /// The title text for the given section.
            /// </summary>
            public string Title { get; set; }

            /// <summary>
            /// The image source (icon) to use.
            /// </summary>
            public ImageProxy Icon { get; set; }

            /// <summary>
            /// Automation id for the section
            /// </summary>
            public string AutomationId { get; set; }

            /// <summary>
            /// List of sections to this current section. Will create them if they haven't been set.
            /// </summary>
            public virtual List<Section> SubSections
            {
                get
                {
                    if (_subSections == null)
                    {
                        // The first access fills the child sections, and the loop below also loads
                        // one more level below them.
                        _subSections = CreateSections(Element);
                        foreach (var subSection in _subSections)
                        {
                            CreateSections(subSection.Element);
                        }
                    }
                    return _subSections;
                }
                set => _subSections = value;
            }
            
            /// <summary>
            /// The NavigationElement for this section
            /// </summary>
            public NavigationElement Element { get; set; }

            /// <summary>
            /// The subtitle text for the given section.
            /// </summary>
            public string SubTitle { get; set; }

            /// <summary>
            /// Creates one part section, used internally. Does not create the sub sections.
            /// </summary>
            /// <param name="parentElement"></param>
            /// <returns></returns>
            protected List<Section> CreateSections(NavigationElement parentElement)
            {
                // FillSubItems runs on every call, even when the element's sub-items are already
                // loaded.
                NavigationElementService.FillSubItems(parentElement);
                List<Section> subSections = new List<Section>();
                foreach (var subNavigationElement in parentElement.SubItems)
                {
                    // A null filter keeps every element, while an empty filter keeps none.
                    if (FilteredContentKeys == null || FilteredContentKeys.Contains(subNavigationElement.ContentKey))
                    {
                        subSections.Add(new Section()
                        {
                            Element = subNavigationElement, 
                            Title = subNavigationElement.Title,
                            SubTitle = subNavigationElement.SubTitle,
                            AutomationId = subNavigationElement.ContentItem != null ? $"{subNavigationElement.ContentItem.Type}-{subNavigationElement.ContentItem.Key}" : null
                        });
                    }
                }
                return subSections;
            }

            /// <summary>
            /// Use this to select a section without raising ItemSelected event
            /// </summary>
            public void ForceSetSelected()
            {
                // The flag is true only for this one assignment, so ItemSelected stays quiet but
                // SelectionChanged is still raised.
                _forceUpdate = true;
                Selected = true;
                _forceUpdate = false;
            }

            private bool _forceUpdate;

            /// <summary>
            /// Selection state for this control
            /// </summary>
            public bool Selected
            {
                get => _selected;
                set
                {
                    if (value != _selected)
                    {
                        _selected = value;
                        // ItemSelected fires only when the section becomes selected and not
                        // through ForceSetSelected. SelectionChanged fires on every real change.
                        if (_selected && _forceUpdate == false)
                        {
                            ItemSelected?.Invoke(this, EventArgs.Empty);
                        }
                        SelectionChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }

            private bool _selected;

            /// <summary>
            /// Provides FilterNavigationElemnets(false) filter IDs to utilize  when expecting to receive multiples on the same ContentKey.
            /// </summary>
            public List<string> FilteredContentKeys { get; set; }

            public event EventHandler ItemSelected;

            /// <summary>
            /// Invoked when the selection state changes.
            /// </summary>
            public event EventHandler SelectionChanged;

            /// <summary>
            /// Used to create a control.
            /// </summary>
            /// <returns>An instance of a <see cref="SubSectionStickyHeaderControl"/>.</returns>
            public SubSectionStickyHeaderControl ToControl(bool keepSelectedState = true)
            {
                return new SubSectionStickyHeaderControl()
                {
                    Text = Title,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Guid = Guid,
                    AutomationId = AutomationId,
                    Selected = keepSelectedState && Selected,
                    Section = this,
                };
            }
        }
    }
}
