/*
 * Defines app-wide navigation. It exposes the breadcrumb Path, the current view key, the
 * presentation mode and several state flags. Asynchronous calls show views, modals, documents,
 * local files and a browser, or move back. IsBusy has no setter, so callers change it through
 * SetIsBusy.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Services.Document;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.Navigator
{
    public interface INavigator
    {
        void Reset();
        IEnumerable<BreadcrumbPath> Path { get; }
        /// <summary>
        /// Because of params, callers may pass several keys or none. With none, the array is empty
        /// rather than null.
        /// </summary>
        bool IsAnyKeyCurrentOrHistorical(params NavigationTypeKey[] navigationTypeKeys);
        Task<bool> ChangeApplicationMode(PresentationMode mode);
        PresentationMode CurrentPresentationMode { get; }
        Task SetUpInitialMode(PresentationMode mode);

        NavigationTypeKey CurrentView { get; }
        void RefreshAllViews();
        Task NavigateBack();     
        Task NavigateBack(int viewCount);
        Task NavigateBackOrShow(NavigationTypeKey navigationTypeKey, object parameter = null);
        /// <summary>
        /// shareAvailable defaults to true; the address is passed as a plain string.
        /// </summary>
        Task<bool> ShowBrowser(string address, bool shareAvailable = true);

        /// <summary>
        /// This overload takes a whole NavigationElement instead of a key, and forward defaults to
        /// true.
        /// </summary>
        Task<bool> ShowView(NavigationElement navigationElement, bool forward = true);
        Task<bool> ShowViewByContentId(string id);
        
        /// <summary>
        /// The flags control history and layout: addToNavStack false shows the view without
        /// recording it for back navigation; clearStack and forceRestart show it as a new root,
        /// dropping the history.
        /// </summary>
        Task<bool> ShowView(NavigationTypeKey navigationTypeKey, object navigationParameter = null, bool forward = true,
            bool addToNavStack = true, 
            bool forceSingleView = false, bool navigationFromSearchHeader = false,
            bool clearStack = false, bool forceRestart = false);

        Task<bool> ShowRootView(NavigationTypeKey navigationTypeKey, object navigationParameter = null);
        Task<bool> ShowModal(NavigationTypeKey navigationTypeKey, object navigationParameter = null);
        Task<bool> ShowDocument(DocumentItem item, bool isExternalDocument = false);
        Task<bool> ShowLocalFile(System.Guid guid);

        Task CloseModal();

        /// <summary>
        /// switchView defaults to true.
        /// </summary>
        Task GoBackToTheDashboard(bool switchView = true);

        bool IsInRoot { get; }
        bool IsInSales { get; }
        bool IsBusy { get; }
        bool IsInModal { get; }

        /// <summary>
        /// Unlike the other flags, callers can set this one.
        /// </summary>
        bool IsBackButtonPressHandled
        {
            get;
            set;
        }

        /// <summary>
        /// Takes the breadcrumb level as an int and reports the outcome as a bool.
        /// </summary>
        Task<bool> NavigateBackBreadcrumb(int breadcrumbLevel);

        Task ShowHamburgerMenu();

        bool InStickyHeader { get; }

        void SetIsBusy(bool isBusy);
    }
}
