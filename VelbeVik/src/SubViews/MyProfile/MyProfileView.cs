/*
 * Page that shows a MyProfileContainer as its entire content, bound to a MyProfileViewModel
 * through its base class.
 */
using VelbeVik.Base.GenericView;

namespace VelbeVik.SubViews.MyProfile
{
    public class MyProfileView : BindableContextBaseCustom<MyProfileViewModel>
    {
        private readonly MyProfileContainer _myProfileContainer;

        public MyProfileView()
        {
            AutomationId = "ProfileView";
            _myProfileContainer = new MyProfileContainer();
            Content = _myProfileContainer;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The safe area is copied before the base pass so the container lays out against the
            // current value.
            _myProfileContainer.SafeArea = SafeArea;
            base.LayoutChildren(x, y, width, height);
        }
    }
}
