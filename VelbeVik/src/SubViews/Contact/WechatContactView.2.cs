/*
 * Shows the WeChat QR code as a scrollable view. AddContent creates the QR control and stacks it.
 * Each binding-context change then hands the view model's share command to that control's share
 * button.
 */
using System.Collections.Generic;
using VelbeVik.Base.GenericView;

namespace VelbeVik.SubViews.Contact
{

    /// <inheritdoc/> 
    internal class WechatContactView : BindableContextBase<WechatContactViewModel>
    {
        private WechatQrCodeControl _wechatQrCodeControl;

        /// <inheritdoc/> 
        public override IEnumerable<string> Path => new string[] { "Dashboard_Wechat" };

        /// <inheritdoc/>
        protected override void AddContent()
        {
            _wechatQrCodeControl = new WechatQrCodeControl();
            scrollerStack.Children.Add(_wechatQrCodeControl);
        }

        /// <inheritdoc/>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // This needs the control that AddContent created; any other binding context leaves the
            // share button's command unchanged.
            if (BindingContext is WechatContactViewModel viewModel)
            {
                _wechatQrCodeControl.ShareQrCodeCommand = viewModel.ShareQrCodeCommand;
            }
        }
    }
}
