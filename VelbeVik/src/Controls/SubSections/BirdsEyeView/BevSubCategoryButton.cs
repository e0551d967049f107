/*
 * A tile button with base text colour and top-aligned text, using the bold font when built for a
 * category and the standard one otherwise; IsDrawable returns false.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.Controls.SubSections.BirdsEyeView
{
    public class BevSubCategoryButton : TileButton2
    {
        public BevSubCategoryButton(bool isCategory)
        {
            TextColor = Colors.BaseTextColor();
            VerticalTextAlignment = TextAlignment.Start;
            FontStyle = isCategory ? FontStyleProvider.FSStandardBold : FontStyleProvider.FSStandard;
        }

        protected override bool IsDrawable => false;
    }
}
