/*
 * Builds the consent popout's two commands. Accept runs the optional caller-supplied command and
 * then dismisses the popout on the current navigable page, and close shuts the application down.
 */
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Navigator;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Controls.PopOutMenu
{
    public class ConsentPopupContext : IPopOutContext
    {
        public ConsentPopupContext(ISystemManager systemManager, ICurrentNavigablePageHolder navigablePageHolder, DelegateCommand acceptCommand)
        {
            AcceptCommand = new DelegateCommand(() =>
            {
                // A null accept command is skipped, so accepting still dismisses the popout.
                acceptCommand?.Execute(null);
                navigablePageHolder.CurrentNavigablePage.DismissPopOut();
            });
            CloseCommand = new DelegateCommand(systemManager.CloseApplication);
        }

        public DelegateCommand AcceptCommand { get; set; }

        public DelegateCommand CloseCommand { get; set; }
    }
}
