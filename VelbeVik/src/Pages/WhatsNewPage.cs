/*
 * A page bound to WhatsNewViewModel whose content is a single WhatsNewInnerView created in
 * AddContent. Before every layout pass it passes its safe area to that view.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using Xamarin.Forms;

namespace VelbeVik.Pages
{
    public class WhatsNewPage : BindableContextBaseCustom<WhatsNewViewModel>
    {
        private WhatsNewInnerView _innerContent;


        protected override void AddContent()
        {
            base.AutomationId = "WhatsNewView";
            this._innerContent = new WhatsNewInnerView();
            Content = this._innerContent;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The inner view stays null until AddContent has run.
            if (this._innerContent != null)
            {
                this._innerContent.SafeArea = this.SafeArea;
            }
            base.LayoutChildren(x, y, width, height);
        }

    }
}
