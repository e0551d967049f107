using System.Threading.Tasks;

namespace VelbeVik.Base.GenericViewModel
{
    /// <summary>
    /// Interface that defines that the view model can handle back button
    /// </summary>
    public interface  IBackable
    {
        /// <summary>
        /// This method will be executed when the back button will be pressed
        /// </summary>
        /// <returns></returns>
        Task OnBackAsync();
    }
}
