/*
 * Shows one localized bold message, centered in whatever area the layout gives it.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using Xamarin.Forms;
using AbsoluteLayout = VelbeVik.SubViews.Base.AbsoluteLayout;

namespace VelbeVik.SubViews.Others
{
    public class NoCameraInformationView : AbsoluteLayout
    {
        private readonly ExtendedLabel _label;
        
        public NoCameraInformationView()
        {
            _label = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandardBold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "No_Camera_In_Part_View_Information".Localize(),
            };
            
            Children.Add(_label);
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var size = _label.MeasureText(width, height);
            // Offsets are relative to this view and ignore x and y. For a 300-wide area and
            // 200-wide text, x is 50. Text wider than the area gives a negative offset.
            _label.Layout(new Rectangle((width - size.Width)/2, (height - size.Height)/2, size.Width, size.Height));
        }
    }
}
