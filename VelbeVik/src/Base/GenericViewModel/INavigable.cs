using System.Threading.Tasks;

namespace VelbeVik.Base.GenericViewModel
{
    /// <summary>
    /// Method, which is called during the navigation to viewmodel page.
    /// </summary>
    public interface INavigable
    {
        /// <summary>
        /// This method will be executed when the view model is navigated to
        /// </summary>
        /// <param name="parameter">this is a parameter which can be used to pass values from another viewmodel</param>
        /// <returns></returns>
        Task OnNavigatedTo(object parameter);
    }
}
