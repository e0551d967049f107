using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Controls.PopOutMenu
{
    /// <summary>
    /// Popout view model that is responsible for phone call action
    /// </summary>
    public class DialNumberPopOutContext : IPopOutContext
    {
        /// <summary>
        /// Cancel action command
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public DelegateCommand CloseCommand { get; set; }

        /// <summary>
        /// The action command that uses given phone number to make a phone call
        /// </summary>
        /// <value>
        /// The confirm command.
        /// </value>
        public DelegateCommand ConfirmCommand { get; set; }

        /// <summary>
        /// Phone number for making a phone call
        /// </summary>
        /// <value>
        /// The phone number.
        /// </value>
        public string PhoneNumber { get; set; }
    }
}
