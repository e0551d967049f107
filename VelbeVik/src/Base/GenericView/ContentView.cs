/*
 * Content view that adds a SafeArea property, starting at SafeArea.Empty. A new value is stored
 * only when Compare reports that it differs from the current one.
 */
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.Base.GenericView
{
    public class ContentView
        : Xamarin.Forms.ContentView
    {
        public SafeArea SafeArea
        {
            get => _safeArea;
            set
            {
                if (!_safeArea.Compare(value))
                {
                    _safeArea = value;
                }
            }
        }

        private SafeArea _safeArea = SafeArea.Empty;
    }
}
