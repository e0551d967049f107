/*
 * Offers three actions for the current exception, whose text is read from App.ExInfo: log it and
 * exit, proceed to the initial application mode, or mail the details and proceed once the mail is
 * sent. Proceeding clears App.ExInfo after the mode is determined and before the mode change.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Utilities;
using System;

namespace VelbeVik.Pages
{
    public class ExceptionPageModel : ViewModelBase
    {
        /// <summary>
        /// Localization keys; the recipient address, the subject and the body header are the
        /// localized strings for these keys.
        /// </summary>
        private const string EmailAddressLocalizationString = "Share_Debug_Log_Contact";
        private const string EmailSubjectLocalizationString = "Share_Debug_Log_Subject";
        private const string EmailBodyHeaderLocalizationString = "Share_Debug_Log_Body";

        private readonly IMailManager _mailManager;
        private readonly INavigator _navigator;
        private readonly IStartupService _startupService;
        private readonly BranchService _branchService;

        public ExceptionPageModel(
            INavigator iNavigator,
            IMailManager iMailManager,
            IStartupService iStartupService,
            BranchService branchService)
        {
            _navigator = iNavigator;
            _mailManager = iMailManager;
            _startupService = iStartupService;
            _branchService = branchService;
            ExitCommand = new DelegateCommand(() =>
            {
                // The details are written to the simple log, prefixed with the page name, before
                // the app terminates.
                LogHelper.UpdateSimpleLog("ExceptionPage" + ExceptionDetails);
                App.Terminate();
            });
        }

        public string ExceptionDetails => App.ExInfo;

        /// <summary>
        /// A new command is built on every read of this property.
        /// </summary>
        public DelegateCommand ProceedCommand => new DelegateCommand(MoveToTheDashboard);

        public DelegateCommand ExitCommand { get; }

        public DelegateCommand SendEmailWithErrorDetailsCommand => new DelegateCommand(SendEmailWithErrorDetails);

        private async void MoveToTheDashboard()
        {
            // The initial mode is looked up for the current branch name.
            var mode = await _startupService.GetInitialMode(_branchService.GetBranchName());
            App.ExInfo = null;
            await _navigator.ChangeApplicationMode(mode);
        }

        private async void SendEmailWithErrorDetails()
        {
            var emailAddress = EmailAddressLocalizationString.Localize();
            var emailSubject = EmailSubjectLocalizationString.Localize();
            // The body is the localized header, a blank line, and then the exception details.
            var emailBody = EmailBodyHeaderLocalizationString.Localize() + "\n\n" + ExceptionDetails;
            await _mailManager.ComposeMail(new[] { emailAddress }, null, emailSubject, emailBody, MoveToTheDashboardAfterEmailSent);
        }

        private void MoveToTheDashboardAfterEmailSent(bool isEmailSent)
        {
            // A cancelled or unsent mail leaves the user on this page.
            if (isEmailSent)
            {
                MoveToTheDashboard();
            }
        }
    }
}
