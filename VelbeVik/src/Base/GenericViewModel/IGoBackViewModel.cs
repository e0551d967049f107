/*
 * Contract for view models that expose a GoBackCommand for binding.
 */
using VelbeVik.Services.Utilities;

namespace VelbeVik.Base.GenericViewModel
{
    public interface  IGoBackViewModel
    {
        DelegateCommand GoBackCommand { get; }
    }
}
