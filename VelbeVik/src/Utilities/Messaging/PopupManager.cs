/*
 * Shows alerts, pop-outs and action sheets on the page the current-page holder reports. The alert
 * methods forward to that page's DisplayAlert. The pop-out methods prefer the top modal page when
 * it is a NavigablePage, and they fill in a default close command that routes to
 * CloseNotification. DisplayActionSheet maps the chosen label back to its button's action and
 * awaits that action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base;
using VelbeVik.Controls.PopOutMenu;
using VelbeVik.Controls.PopOutMenu.InflationStrategies;
using VelbeVik.Navigator;
using VelbeVik.Pages.Base;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications;
using Xamarin.Forms;
using VelbeVik.Controls.PopoutMenu;
using VelbeVik.Controls.PopoutMenu.InflationStrategies;

namespace VelbeVik.Utilities.Messaging
{
    public class PopupManager : IPopupManager
    {
        readonly IGraphicsHelper _graphicsHelper;
        readonly ICurrentNavigablePageHolder _currentNavigablePageHolder;

        public PopupManager(ICurrentNavigablePageHolder currentNavigablePageHolder, IGraphicsHelper graphicsHelper)
        {
            _graphicsHelper = graphicsHelper;
            _currentNavigablePageHolder = currentNavigablePageHolder;
        }

        public Task DisplayAlert(string title, string body, string okButtonText = "OK")
        {
            // The null-conditional call gives callers null, not a completed task, when no page is
            // current.
            return _currentNavigablePageHolder.CurrentNavigablePage?.DisplayAlert(title, body, okButtonText);
        }

        public Task DisplayAlert(PopupMessage popupMessage)
        {
            return DisplayAlert(popupMessage.Title, popupMessage.Body, popupMessage.OkButtonText);
        }

        public Task<bool> DisplayAlert(string title, string body, string okButtonText, string cancelButtonText)
        {
            return _currentNavigablePageHolder.CurrentNavigablePage?.DisplayAlert(title, body, okButtonText, cancelButtonText);
        }

        public Task DisplaySimpleAlert(string body)
        {
            return _currentNavigablePageHolder.CurrentNavigablePage?.DisplayAlert("", body, "OK");
        }

        public Task DisplayErrorAlert(string body)
        {
            return _currentNavigablePageHolder.CurrentNavigablePage?.DisplayAlert("Exception_Unhandled".Localize(), body, "Error_Ok".Localize());
        }

        public void DisplayNotification(string title, string body, string urlTitle, string urlLink, IEnumerable<MassNotificationsProduct> products)
        {
            var noticeContext = new NotificationPopOutContext()
            {
                CloseCommand = new DelegateCommand(() => { }),
                Title = title,
                Message = body,
                UrlTitle = urlTitle,
                UrlLink = urlLink,
                Products = products
            };

            // The pop-out is started without being awaited, so this method returns before it
            // completes.
            _currentNavigablePageHolder.CurrentNavigablePage?.InflatePopOut<NotificationPopOutContext, CenterAtPointInflationStrategy>(noticeContext);
        }

        public async Task DisplayAlertWithCheckBox(IPopOutContext context)
        {
            // Contexts of any other type are ignored.
            if (context is NoDownloadedFilePopOutContext noDownloadedFilePopOutContext)
            {
                // A close command supplied by the caller is kept, and only a missing one is
                // replaced.
                if (noDownloadedFilePopOutContext.CloseCommand == null)
                {
                    noDownloadedFilePopOutContext.CloseCommand = new DelegateCommand(CloseNotification);
                }

                // The top of the modal stack takes precedence when it is a NavigablePage.
                // Otherwise the pop-out goes on the current page itself.
                if (_currentNavigablePageHolder.CurrentNavigablePage?.Navigation.ModalStack.LastOrDefault() is NavigablePage currentModalPage)
                {
                    await currentModalPage.InflatePopOut<NoDownloadedFilePopOutContext, CenterAtPointInflationStrategy>(noDownloadedFilePopOutContext);
                }
                else if (_currentNavigablePageHolder.CurrentNavigablePage != null)
                {
                    await _currentNavigablePageHolder.CurrentNavigablePage.InflatePopOut<NoDownloadedFilePopOutContext, CenterAtPointInflationStrategy>(noDownloadedFilePopOutContext);
                }
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or observe its exceptions.
        /// </summary>
        public async void DisplayShowMoreContextMenu(IPopOutContext context, VisualElement visualElement)
        {
            if (context is ShowMorePopOutContext showMorePopOutContext)
            {
                if (showMorePopOutContext.CloseCommand == null)
                {
                    showMorePopOutContext.CloseCommand = new DelegateCommand(CloseNotification);
                }

                // The element's screen coordinates are passed as the anchor point for the
                // expand-at-right-top strategy.
                var point = _graphicsHelper.GetScreenCoordinates(visualElement);

                if (_currentNavigablePageHolder.CurrentNavigablePage?.Navigation.ModalStack.LastOrDefault() is NavigablePage currentModalPage)
                {
                    await currentModalPage.InflatePopOut<ShowMorePopOutContext, ExpandAtRightTopPointInflationStrategy>(showMorePopOutContext, point);
                }
                else if (_currentNavigablePageHolder.CurrentNavigablePage != null)
                {
                    await _currentNavigablePageHolder.CurrentNavigablePage.InflatePopOut<ShowMorePopOutContext, ExpandAtRightTopPointInflationStrategy>(showMorePopOutContext, point);
                }
            }
        }

        public async Task DisplayPopOut<TPopOutContext, TStrategy>(TPopOutContext context)
            where TPopOutContext : IPopOutContext
            where TStrategy : IPopOutInflationStrategy, new()
        {
            // No null check is made here, so a current page must exist before this is called.
            await _currentNavigablePageHolder.CurrentNavigablePage.InflatePopOut<TPopOutContext, TStrategy>(context);
        }

        public void CloseNotification()
        {
            // Both the top modal page and the current page are asked to close their popup, so a
            // popup on either is dismissed.
            if (_currentNavigablePageHolder.CurrentNavigablePage?.Navigation.ModalStack.LastOrDefault() is NavigablePage currentModalPage)
            {
                currentModalPage.CloseCurrentPopup();
            }

            _currentNavigablePageHolder.CurrentNavigablePage?.CloseCurrentPopup();
        }

        public async Task DisplayActionSheet(string title, IPopupButton cancelButton, IPopupButton destructionButton, params IPopupButton[] buttons)
        {
            // With no regular buttons, nothing is shown, even when cancel or destructive buttons
            // are given.
            if (buttons is null || !buttons.Any())
            {
                return;
            }

            var actionButtons = new List<IPopupButton>(buttons);
            if (cancelButton != null) actionButtons.Add(cancelButton);
            if (destructionButton != null) actionButtons.Add(destructionButton);

            // The cancel and destructive buttons are included so their labels also map to actions.
            // On duplicate labels the first one wins, in the order regular, then cancel, then
            // destructive.
            var buttonActionDictionary = BuildNameActionDictionary(actionButtons.ToArray());

            // Only the regular labels are passed as options, and the cancel label is an empty
            // string when there is no cancel button.
            var answer = await _currentNavigablePageHolder.CurrentNavigablePage.DisplayActionSheet(
                title, cancelButton != null ? cancelButton.Name : string.Empty, destructionButton?.Name, 
                buttons.Select(m => m.Name).ToArray());

            // check if user selected cancel, because that cancels everything
            if (string.IsNullOrEmpty(answer))
            {
                if (cancelButton == null)
                {
                    return;
                }

                // The dismissal is treated as picking the cancel button, so its action runs.
                answer = cancelButton.Name;
            }

            // Answers with no matching label are ignored.
            if (!buttonActionDictionary.ContainsKey(answer))
            {
                return;
            }

            // An action may return a null task, which is skipped rather than awaited.
            var task = buttonActionDictionary[answer]?.Invoke();

            if (task != null)
            {
                await task;
            }
        }

        /// <summary>
        /// Maps each label to its action and substitutes a completed no-op for buttons without one.
        /// A later button whose label is already used is ignored, so for labels A, B, A the key A
        /// keeps the first button's action.
        /// </summary>
        Dictionary<string, Func<Task>> BuildNameActionDictionary(IPopupButton[] popupButtons)
        {
            Task DefaultAction()
            {
                return Task.FromResult(0);
            }

            var resultDictionary = new Dictionary<string, Func<Task>>();

            foreach (var popupButton in popupButtons)
            {
                if (!resultDictionary.ContainsKey(popupButton.Name))
                {
                    resultDictionary.Add(popupButton.Name, popupButton.OnClickAction ?? DefaultAction);
                }
            }
            return resultDictionary;
        }
    }
}
