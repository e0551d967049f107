/*
 * Declares an asynchronous OnNavigatedFrom that yields a boolean result.
 */
using System.Threading.Tasks;

namespace VelbeVik.Base.GenericViewModel
{
    public interface INavigationCancelable
    {
        Task<bool> OnNavigatedFrom();
    }
}
