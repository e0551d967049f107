/*
 * Supplies SupportFormPopoutContent with its close command and the command that receives the
 * filled ContactFormData.
 */
using VelbeVik.SubViews.Settings;
using VelbeVik.Utilities;

namespace VelbeVik.Controls.PopoutMenu
{
    public class SupportFormContext : IPopoutContext
    {
        public DelegateCommand CloseCommand { get; set; } 
        public DelegateCommand<ContactFormData> FormFilledCommand { get; set; }
    }
}
