/*
 * Adds a SafeArea value to the Xamarin.Forms absolute layout that raises a SafeArea property
 * change only when AppConstants.Compare finds the new value different.
 */
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Base
{
    public class AbsoluteLayout : Xamarin.Forms.AbsoluteLayout
    {
        private SafeArea _safeArea = SafeArea.Empty;

        internal SafeArea SafeArea
        {
            get => _safeArea;
            set
            {
                if (!AppConstants.Compare(_safeArea, value))
                {
                    _safeArea = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
