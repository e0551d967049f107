/*
 * Content shown in the sticky header, exposing its ScrollView, a replaceable layout and a refresh
 * call.
 */
using VelbeVik.SubViews.Base;
using Xamarin.Forms;

namespace VelbeVik.SubViews.StickyHeader
{
    public interface IStickyHeaderContent
    {
        ScrollView Scroller { get; }
        BasicDynamicLayout ScrollerStack { get; set; }
        void RefreshView();
    }
}
