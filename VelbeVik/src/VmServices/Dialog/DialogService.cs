/*
 * Shows a yes or no question through the injected popup manager's DisplayAlert and returns its
 * result.
 */
using System.Threading.Tasks;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.VmServices.Dialog
{
    /// <summary>
    /// The two-button dialog, shown as the popup manager's alert.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IPopupManager _popupManager;

        public DialogService(IPopupManager popupManager)
        {
            _popupManager = popupManager;
        }

        public Task<bool> ShowDialog(string title, string body, string okButton, string cancelButton)
        {
            // The popup manager's task decides what true means, normally that the OK button was
            // chosen.
            return _popupManager.DisplayAlert(title, body, okButton, cancelButton);
        }
    }
}
