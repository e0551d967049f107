/*
 * Asynchronously builds a ContentView for a navigation target, given either a NavigationElement or
 * a key with an untyped parameter, and builds a sticky-header context object.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Base.GenericView;
using System;
using System.Threading.Tasks;
using VelbeVik.Services.Navigation;

namespace VelbeVik.Navigator
{
    public interface INavigationViewFactory
    {
        Task<ContentView> GenerateViewWithDataFor(NavigationElement navigationElement);

        Task<ContentView> GenerateViewWithDataFor(NavigationTypeKey navigationDictionaryKey, object navigationParameter);

        Task<object> GenerateStickyHeaderContext(NavigationTypeKey navigationTypeKey, object navigationParameter);

        /// <summary>
        /// Maps each ContentType to a view Type. As a Dictionary it holds at most one Type per
        /// ContentType.
        /// </summary>
        System.Collections.Generic.Dictionary<ContentType, Type> ViewTypesForContentTypes { get; }
    }
}
