/*
 * An empty view model that adds no state or behavior to ViewModelBase.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.SubViews.Settings;

namespace VelbeVik.SubViews.Contact
{
    public class ContactInformationDetailViewModel : ViewModelBase
    {
        public ContactInformationDetailViewModel()
        {
        }
    }
}
