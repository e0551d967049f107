/*
 * Hosts sticky-header content. It tracks the current view, navigation key, NavigationLevel and
 * root name. It shows and closes a modal, sets or updates the content view, and answers whether to
 * leave the header or allow multi-selection.
 */
using VelbeVik.Base.GenericView;
using System.Threading.Tasks;
using VelbeVik.Services.Navigation;

namespace VelbeVik.SubViews.StickyHeader
{
    public interface IStickyHeaderContainer
    {
        /// <summary>
        /// The back flag, spelled navigationgBack, defaults to false.
        /// </summary>
        Task SetContentView(ContentView content, bool navigationgBack = false);

        Task UpdateCurrentView(object viewModel, NavigationTypeKey navigationTypeKey,
            object navigationParameter, NavigationElement navigationElement);

        NavigationTypeKey CurrentNavigationKey { get; }

        NavigationLevel CurrentNavigationLevel { get; }

        ContentView CurrentView { get; }

        bool IsShowingModal { get; }

        bool NoSecondNavigationLevel { get; }

        string RootName { get; }
        /// <summary>
        /// setOnlyContentViewModel defaults to false. Closing the modal is the synchronous
        /// CloseModal.
        /// </summary>
        Task ShowModal(ContentView content, bool setOnlyContentViewModel = false);

        void CloseModal();

        bool RefreshView { get; }

        void UpdateContentView(ContentView refreshedView);

        /// <summary>
        /// Takes a target NavigationLevel along with the element.
        /// </summary>
        Task NavigateWithoutAnimations(NavigationElement navigationElement, NavigationLevel level);

        bool ShouldExitStickyHeader();

        bool MultiSelectionEnabled();
    }
}
