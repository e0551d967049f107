using VelbeVik.Base.GenericView;

namespace VelbeVik.SubViews.Contact
{
    /// <summary>
    /// Contact details screen: the about block (company, address, phone) in the base view's
    /// scroller.
    /// </summary>
    public class ContactInformationDetailView : BindableContextBase<ContactInformationDetailViewModel>
    {
        protected override void AddContent()
        {
            ScrollerStackBase.Children.Add(new ContactAboutControl());
        }
    }
}
