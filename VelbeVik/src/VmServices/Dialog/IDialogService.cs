/*
 * An asynchronous dialog with a title, a body and two button labels, returning a bool answer.
 */
using System.Threading.Tasks;
using VelbeVik.Services.Search;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;

namespace VelbeVik.VmServices.Dialog
{
    public interface IDialogService
    {
        Task<bool> ShowDialog(string title, string body, string okButton, string cancelButton);
    }
}
