/*
 * Handles navigation inside the sticky header: showing content or a modal by NavigationTypeKey
 * with an optional parameter that defaults to null, closing that modal, and building a product
 * model from a NavigationElement.
 */
using System.Threading.Tasks;
using VelbeVik.Pages.Base;
using VelbeVik.Services.Navigation;

namespace VelbeVik.Navigator
{
    public interface IStickyHeaderNavigator
    {
        Task ShowStickyHeaderContent(NavigationTypeKey navigationTypeKey, object navigationParameter = null);

        Task<object> CreateProductModel(NavigationElement product);

        Task ShowModalInStickyHeader(NavigationTypeKey navigationTypeKey, object navigationParameter = null);

        void CloseModalInStickyHeader();

        string CurrentRootName { get; }
        NavigablePage CurrentNavigablePage { get; }
    }
}
