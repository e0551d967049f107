/*
 * Records one navigation history entry: a model element, an optional view and a navigation type
 * key, all settable after construction.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Services.Navigation;

namespace VelbeVik.Navigator
{
    public class NavigationHistoryElement
    {
        public NavigationHistoryElement(object navigationElement, ContentView view = null, NavigationTypeKey navigationTypeKey = NavigationTypeKey.Default)
        {
            ModelElement = navigationElement;
            View = view;
            NavigationTypeKey = navigationTypeKey;
        }

        public NavigationElement NavigationElement {
            // Returns null when ModelElement holds anything other than a NavigationElement, since
            // the as cast does not throw.
            get { return ModelElement as NavigationElement; }
            set { ModelElement = value; }
        }

        public object ModelElement { get; set; }

        public ContentView View { get; set; }

        public NavigationTypeKey NavigationTypeKey { get; set; }
    }
}
