using System.Threading.Tasks;

namespace VelbeVik
{
    /// <summary>
    /// All the view models that can be related to page with back button should implement this interface
    /// </summary>
    public interface IBackable
    {
        /// <summary>
        /// Invokes when user click back button
        /// </summary>
        /// <returns></returns>
        Task OnBackAsync();
    }
}
