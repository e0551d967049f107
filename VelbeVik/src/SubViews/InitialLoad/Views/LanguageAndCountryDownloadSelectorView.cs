/*
 * Places the language-and-country selector layout inside a scroll view on the app background
 * colour.
 */
using Xamarin.Forms;
using VelbeVik.Controls;
using VelbeVik.Base.GenericView;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.SubViews.InitialLoad.Views
{
    public class LanguageAndCountryDownloadSelectorView : ContentView
    {
        public LanguageAndCountryDownloadSelectorView()
        {
            var scrollview = new PositionScrollView();
            var l = new LanguageAndCountryDownloadSelectorLayout();

            scrollview.Content = l;
            Content = scrollview;

            BackgroundColor = Colors.BackgroundColor();
        }
    }
}
