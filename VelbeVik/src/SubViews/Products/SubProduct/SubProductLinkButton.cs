/*
 * Shows the DisplayName of a SubProductLinkInfo binding context in the inherited title label. Any
 * other context returns early without changing the current title.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Services.Navigation;
using DRAVEVIO.DRASALIN.Common.Gateways;
using VelbeVik.Services.Pis;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Net.Http;
using Xamarin.Forms;
using VelbeVik.Navigator;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductLinkButton : BaseStackButton
    {
        protected override void OnBindingContextChanged()
        {
            var item = BindingContext as SubProductLinkInfo;
            if (item == null)
            {
                return;
            }

            TitleLabel.Text = item.DisplayName;
        }
    }
}
