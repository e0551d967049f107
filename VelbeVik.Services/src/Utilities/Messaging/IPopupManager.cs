/*
 * Popup display: alerts in several shapes, an action sheet, pop-outs, notifications and a
 * show-more context menu. IPopOutContext gives each pop-out a close command.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.Utilities.Messaging
{
    public interface IPopupManager
    {
        Task DisplayAlert(string title, string body, string okButtonText = "OK");

        Task DisplayAlert(PopupMessage popupMessage);

        /// <summary>
        /// Unlike the other DisplayAlert overloads, this one takes a cancel button text and returns
        /// a bool result.
        /// </summary>
        Task<bool> DisplayAlert(string title, string body, string okButtonText, string cancelButtonText);

        Task DisplaySimpleAlert(string body);

        Task DisplayErrorAlert(string body);

        /// <summary>
        /// buttons is a params array, so it may be empty and leave only the cancel and destruction
        /// buttons.
        /// </summary>
        Task DisplayActionSheet(string title, IPopupButton cancelButton, IPopupButton destructionButton, params IPopupButton[] buttons);

        /// <summary>
        /// TStrategy needs a parameterless constructor, so the manager can create the strategy
        /// itself; callers choose it only by type.
        /// </summary>
        Task DisplayPopOut<TPopOutContext, TStrategy>(TPopOutContext context)
            where TPopOutContext : IPopOutContext
            where TStrategy : IPopOutInflationStrategy, new();

        void DisplayNotification(string title, string body, string urlTitle, string urlLink, IEnumerable<MassNotificationsProduct> products);

        void DisplayShowMoreContextMenu(IPopOutContext context, Xamarin.Forms.VisualElement visualElement);
        Task DisplayAlertWithCheckBox(IPopOutContext context);
        void CloseNotification();
    }

    public interface IPopOutContext
    {
        DelegateCommand CloseCommand { get; }
    }
}
