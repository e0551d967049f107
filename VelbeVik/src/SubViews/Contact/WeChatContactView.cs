/*
 * Shows the WeChat contact screen by adding one QR code control to the base scroller stack, bound
 * to WeChatContactViewModel, and reports "Dashboard_Wechat" as its Path.
 */
using VelbeVik.Base.GenericView;
using System.Collections.Generic;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Contact
{
    public class WeChatContactView : BindableContextBase<WeChatContactViewModel>
    {
        WeChatQrCodeControl _weChatQrCodeControl;

        public override IEnumerable<string> Path => new[] { "Dashboard_Wechat" };

        protected override void AddContent()
        {
            _weChatQrCodeControl = new WeChatQrCodeControl();
            ScrollerStackBase.Children.Add(_weChatQrCodeControl);
        }
    }
}
