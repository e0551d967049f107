/*
 * Carries the phone number and the close and confirm commands that DialNumberPopoutContent binds
 * to.
 */
using VelbeVik.Utilities;

namespace VelbeVik.Controls.PopoutMenu
{
    public class DialNumberPopoutContext : IPopoutContext
    {
        public DelegateCommand CloseCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }
        public string PhoneNumber { get; set; }
    }
}
