/*
 * A page view that puts ContactInformationHorizontalCenteredGroup into the scroller and types its
 * context as ContactInformationViewModel. It copies its SafeArea to the group at construction and
 * again on each LayoutChildren.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Settings;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Contact
{
    public class ContactInformationView : BindableContextBase<ContactInformationViewModel>
    {
        private readonly EmptyTileButton _layout;

        public ContactInformationView()
        {
            // The fixed AutomationId lets UI automation locate this view.
            AutomationId = "InfoView";
            _layout = new ContactInformationHorizontalCenteredGroup() { SafeArea = SafeArea };
            ScrollerBase.Content = _layout;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            if (_layout != null) _layout.SafeArea = SafeArea;
        }
    }
}
