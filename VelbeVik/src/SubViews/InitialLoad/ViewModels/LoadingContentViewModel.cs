/*
 * Adds nothing to `ViewModelBase`; its parameterless constructor does no work.
 */
#region

using VelbeVik.Base.GenericViewModel;

#endregion

namespace VelbeVik.SubViews.InitialLoad.ViewModels
{
    public class LoadingContentViewModel : ViewModelBase
    {
        public LoadingContentViewModel()
        {
        }
    }
}
