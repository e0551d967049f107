/*
 * Before each layout pass, gives the current SafeArea to a root AbsoluteLayout and pads its bottom
 * by the safe area's bottom inset; any other content type is left unchanged.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace VelbeVik.Base.GenericView
{
    public abstract class SafeAreaViewBase<TViewModel>
        : BindableContextBaseCustom<TViewModel>
        where TViewModel : ViewModelBase
    {
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Content is SubViews.Base.AbsoluteLayout absoluteLayout)
            {
                absoluteLayout.SafeArea = SafeArea;
                absoluteLayout.Padding = new Thickness(0, 0, 0, SafeArea.Bottom);
            }
            base.LayoutChildren(x, y, width, height);
        }
    }
}
