/*
 * A single refresh call whose ViewModelBase argument defaults to null.
 */
using VelbeVik.Base.GenericViewModel;

namespace VelbeVik.Pages.Base
{
    public interface IRefreshable
    {
        void Refresh(ViewModelBase viewModelBase = null);
    }
}
