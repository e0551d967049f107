using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.Settings;

namespace VelbeVik.Controls.PopOutMenu
{
    /// <summary>
    /// Popup view model for feedback
    /// </summary>
    public class FeedbackFormContext : IPopOutContext
    {
        /// <summary>
        /// Cancel action command
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public DelegateCommand CloseCommand { get; set; }

        /// <summary>
        /// The action command that receives the filled contact form data
        /// </summary>
        /// <value>
        /// The form filled command.
        /// </value>
        public DelegateCommand<ContactFormData> FormFilledCommand { get; set; }
    }
}
